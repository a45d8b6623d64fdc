/*
 * Adds nothing to InvocationInfo; it only passes the invocation through.
 */
namespace Rhythm.Hook
{
    public class MethodInvokeHook<TClass, TReturn> 
        : InvocationInfo<TClass, TReturn>
    {
        public MethodInvokeHook(HookedInvocation invocation) : base(invocation) { }
    }
}
