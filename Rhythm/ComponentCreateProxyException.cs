/*
 * Declares a serializable exception type with no state or behaviour of its own; its constructors
 * pass any given message and inner exception to Exception.
 */
using System;

namespace Rhythm
{
    [Serializable]
    public class ComponentCreateProxyException : Exception
    {
        public ComponentCreateProxyException()
        {
        }

        public ComponentCreateProxyException(string message) : base(message)
        {
        }

        public ComponentCreateProxyException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
