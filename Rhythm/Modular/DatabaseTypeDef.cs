/*
 * Abstract description of a database type by name and version, and the debugger shows both values.
 */
using System;
using System.Diagnostics;

namespace Rhythm.Modular
{
    [DebuggerDisplay("Name = {Name},Version = {Version}")]
    public abstract class DatabaseTypeDef
    {
        public abstract string Name { get; set; }
        public abstract string Version { get; set; }
    }
}
