/*
 * Signals a failed assembly load where the assembly file is missing; the two-string constructor
 * fills in a default message naming the assembly when the message is null.
 */
namespace Rhythm
{
    using System;

    [Serializable]
    public class AssemblyNotFoundException : AssemblyLoadException
    {
        public AssemblyNotFoundException(string message) : base(message)
        {
        }

        public AssemblyNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public AssemblyNotFoundException(string assemblyString, string message)
            : base(assemblyString, $"{message ?? $"Error load assembly {assemblyString}, assembly file not exists"}")
        {
        }
    }
}
