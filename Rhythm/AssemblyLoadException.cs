/*
 * Exception for an assembly that fails to load. Only the two-string constructor records the
 * assembly string; with the other constructors AssemblyString stays null.
 */
using System;

namespace Rhythm
{
    [Serializable]
    public class AssemblyLoadException : Exception
    {
        public AssemblyLoadException(string message) : base(message)
        {
        }

        public AssemblyLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public AssemblyLoadException(string assemblyString, string message) : base(message)
        {
            AssemblyString = assemblyString;
        }

        public string AssemblyString { get; }
    }
}
