/*
 * Typed view of a HookedInvocation for hook code. It casts the target and the return value to
 * TClass and TReturn. It lets a hook continue the call, optionally with replaced arguments, or set
 * the return value.
 */
using System;

namespace Rhythm.Hook
{
    public class InvocationInfo<TClass, TReturn>
    {
        private HookedInvocation invocation;

        public InvocationInfo(HookedInvocation invocation)
        {
            this.invocation = invocation;
        }

        public TClass Target
        {
            get
            {
                return (TClass)invocation.Target;
            }
        }

        public object[] Arguments
        {
            get
            {
                return invocation.Arguments;
            }
        }

        /// <summary>
        /// The cast requires TReturn to match the intercepted method's return type.
        /// </summary>
        public TReturn Proceed()
        {
            invocation.Proceed();
            return (TReturn)invocation.ReturnValue;
        }

        /// <summary>
        /// Arguments are replaced by position before the call continues; for (int a, string b),
        /// Proceed(7, "x") sets a to 7 and b to "x". An empty array continues with the arguments
        /// unchanged, and a length mismatch throws.
        /// </summary>
        public TReturn Proceed(params object[] arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }
            if (arguments.Length == 0)
            {
                return Proceed();
            }
            if (Arguments == null || Arguments.Length == 0 || arguments.Length != Arguments.Length)
            {
                throw new ArgumentException("Specified hook arguments length not match", "arguments");
            }
            for (int i = 0; i < arguments.Length; i++)
            {
                invocation.SetArgumentValue(i, arguments[i]);
            }
            return Proceed();
        }

        public void Return(TReturn returns)
        {
            invocation.ReturnValue = returns;
        }
    }
}
