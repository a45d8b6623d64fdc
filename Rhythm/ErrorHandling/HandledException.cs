using System;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// An exception of type TException rewritten by a handler with a readable message.
    /// </summary>
    [Serializable]
    public class HandledException<TException> : Exception where TException : Exception
    {
        public HandledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class WrappedException : Exception
    {
        public WrappedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A validation error to be shown in the model state under Key.
    /// </summary>
    [Serializable]
    public class ModelStateException : Exception
    {
        public ModelStateException(string key, string message) : base(message)
        {
            Key = key;
        }

        public ModelStateException(string key, string message, Exception innerException) : base(message, innerException)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
