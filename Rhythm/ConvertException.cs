/*
 * Serializable exception that carries only a message.
 */
using System;

namespace Rhythm
{
    [Serializable]
    public class ConvertException : Exception
    {
        public ConvertException(string message) : base(message)
        {
        }
    }
}
