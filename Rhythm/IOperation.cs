using System;

namespace Rhythm
{
    /// <summary>
    /// An action on a resource type, identified by OperationId.
    /// </summary>
    public interface IOperation
    {
        string ActionType { get; }

        Type ResourceType { get; }

        string OperationId { get; }
    }

    public interface IOperation<TResource> : IOperation
    {
    }
}
