/*
 * Declares a serializable exception type whose three constructors forward an optional message and
 * inner exception unchanged to the base Exception.
 */
using System;

namespace Rhythm
{
    [Serializable]
    public class ComponentInitException : Exception
    {
        public ComponentInitException():base()
        {
        }

        public ComponentInitException(string message):base(message)
        {
        }

        public ComponentInitException(string message, Exception innerException):base(message, innerException)
        {

        }
    }
}
