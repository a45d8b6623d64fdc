/*
 * Holds the open generic Hook.MethodInvokeHook<,> type in one static field.
 */
using System;

namespace Rhythm
{
    /// <summary>
    /// internal used.
    /// </summary>
    static class TypeCache
    {
        public static readonly Type InvocationInfoBaseType = typeof(Hook.MethodInvokeHook<,>);
    }
}
