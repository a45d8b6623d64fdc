/*
 * Lets a list of hooks wrap one intercepted proxy call, each hook deciding when or whether the
 * next step runs. Each instance holds a position in the shared hook list. Proceed hands the next
 * hook a new instance one position further on, or runs the final proceed delegate once the
 * position reaches the list's end. Every instance in a chain wraps the same IInvocation, so
 * arguments and ReturnValue changed by one hook are seen by the later hooks and by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;

namespace Rhythm.Hook
{
    /// <summary>
    /// 对调用进行钩取
    /// </summary>
    public class HookedInvocation
    {
        private bool hasProceedCalled;
        private List<Action<HookedInvocation>> hooks;

        private int hookIndex;
        private Action<IInvocation> proceed;

        public HookedInvocation(IInvocation invocation, List<Action<HookedInvocation>> hooks, int hookIndex, Action<IInvocation> proceed)
        {
            Invocation = invocation;
            this.hooks = hooks;
            this.hookIndex = hookIndex;
            this.proceed = proceed;
        }

        /// <summary>
        /// 调用什么方法 
        /// </summary>
        public IInvocation Invocation
        {
            get;
            private set;
        }

        /// <summary>
        /// 表示代理类。 
        /// </summary>
        public object Target
        {
            get { return Invocation.Proxy; }
        }
        /// <summary>
        /// 调用什么方法 
        /// </summary>
        public MethodInfo Method
        {
            get { return Invocation.Method; }
        }

        /// <summary>
        /// 表示调用方法的参数
        /// </summary>
        public object[] Arguments
        {
            get { return Invocation.Arguments; }
        }

        /// <summary>
        /// 方法的返回值 
        /// </summary>
        public object ReturnValue
        {
            get { return Invocation.ReturnValue; }
            set { Invocation.ReturnValue = value; }
        }

        /// <summary> 
        /// 调用下一个钩子或者调用被代理方法。 
        /// </summary> 
        public void Proceed()
        {
            // Each instance allows one Proceed; hooks that need another step get it from the new
            // instance they are passed. Example with two hooks starting at 0: hooks[0] gets index
            // 1, its Proceed runs hooks[1] with index 2, and that Proceed calls proceed because 2
            // equals Count. A hook that never calls Proceed ends the chain, and the proxied call
            // is not made.
            if (hasProceedCalled)
            {
                throw new System.InvalidOperationException("Proceed has already called,you can only call Proceed method once.");
            }
            hasProceedCalled = true;
            if (hookIndex == hooks.Count)
            {
                proceed(Invocation);
                return;
            }
            hooks[hookIndex](new HookedInvocation(Invocation, hooks, hookIndex + 1, proceed));
        }

        internal void SetArgumentValue(int i, object v)
        {
            Invocation.SetArgumentValue(i, v);
        }
    }
}
