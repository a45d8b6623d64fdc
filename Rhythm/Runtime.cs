using System;

namespace Rhythm
{
    public static class Runtime
    {
        public static bool IsMono { get; } = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Set by a test host; the program then takes its unit-test defaults.
        /// </summary>
        public static bool IsUnitTest { get; set; }
    }
}
