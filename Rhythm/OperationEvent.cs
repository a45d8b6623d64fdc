/*
 * Base for events that identify an operation by action type, resource type and an id taken from
 * the event's concrete runtime type. Two operations are equal when all three match. The hash uses
 * only OperationId, so equal operations hash alike, and ToString shows that id.
 */
using Rhythm.Reflection;
using System;
using System.Diagnostics;

namespace Rhythm
{
    [DebuggerDisplay("Operation={OperationId}, ActionType={ActionType}, ResourceType={ResourceType}")]
    public abstract class OperationEvent<TResource> : Event, IOperation<TResource>
    {
        public OperationEvent(string actionType)
        {
            ActionType = actionType;
            ResourceType = TypeTable<TResource>.Type;
            // GetType() is the concrete subclass, so all instances of one subclass share the same
            // OperationId.
            OperationId = GetType().ShortAssemblyQualifiedName();
        }
        /// <summary>
        /// 事件类型
        /// </summary>
        public string ActionType { get; set; }
        /// <summary>
        /// 资源类型
        /// </summary>
        public Type ResourceType { get; set; }
        /// <summary>
        /// 事件唯一标识
        /// </summary>
        public string OperationId { get; set; }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var e = obj as IOperation;
            if (e == null)
            {
                return false;
            }

            return Equals(e);
        }
        public bool Equals(IOperation other)
        {
            if (other == null)
            {
                return false;
            }

            // Type is compared with the Type operators by identity. The strings below compare by
            // value.
            if (other.ResourceType != this.ResourceType)
            {
                return false;
            }

            if (other.ActionType != this.ActionType)
            {
                return false;
            }

            if (other.OperationId != this.OperationId)
            {
                return false;
            }

            return true;
        }
        private int hashCode = 0;
        public override int GetHashCode()
        {
            // The hash is computed once and cached. A result of 0 is recomputed on each call.
            // Changing OperationId later through its public setter leaves the cached hash as it
            // was.
            if (hashCode == 0)
            {
                this.hashCode = OperationId == null ? 0 : OperationId.GetHashCode();
            }

            return hashCode;
        }
        public override string ToString()
        {
            return OperationId;
        }
    }
}
