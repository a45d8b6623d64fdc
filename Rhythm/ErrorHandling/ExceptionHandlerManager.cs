using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// Maps exceptions: a handler registered for the called method may handle the exception or
    /// replace it, then every general handler may replace it in turn; what is left is thrown.
    /// </summary>
    public class ExceptionHandlerManager : IExceptionManager
    {
        public ExceptionHandlerManager()
        {
        }

        public static ExceptionHandlerManager Default { get; set; }

        public ExceptionHandlerCollection Handlers { get; } = new ExceptionHandlerCollection();

        public object Invoke(object target, Delegate func, params object[] args)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }
            try
            {
                return func.DynamicInvoke(args);
            }
            catch (Exception ex)
            {
                var exception = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                return Handle(target, func.Method, args, exception);
            }
        }

        public void Invoke(IInvocation invocation)
        {
            try
            {
                invocation.Proceed();
            }
            catch (Exception ex)
            {
                invocation.ReturnValue = Handle(invocation.InvocationTarget, invocation.Method, invocation.Arguments, ex);
            }
        }

        /// <summary>
        /// Returns the result of a method handler that handled the exception; otherwise throws the
        /// mapped exception.
        /// </summary>
        protected virtual object Handle(object target, MethodInfo method, object[] args, Exception exception)
        {
            var methodHandlers = Handlers.MethodHandlers;
            for (int i = 0; i < methodHandlers.Count; i++)
            {
                var info = methodHandlers[i];
                if ((info.Method.MethodHandle == method.MethodHandle || Implements(info.Method, method, target)) && (target == null || info.TargetType.IsInstanceOfType(target)))
                {
                    var context = new ExceptionContext { Exception = exception };
                    var result = info.Handler(context, target, args);
                    if (context.ResultException == null)
                    {
                        return result;
                    }
                    exception = context.ResultException;
                    break;
                }
            }

            var original = exception;
            var handlers = Handlers.ExceptionHandlers;
            for (int i = 0; i < handlers.Count; i++)
            {
                exception = handlers[i](exception) ?? exception;
            }

            if (ReferenceEquals(exception, original))
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
            throw exception;
        }

        /// <summary>
        /// Whether the called method is the target's implementation of the interface method a
        /// handler is keyed on.
        /// </summary>
        private static bool Implements(MethodInfo interfaceMethod, MethodInfo method, object target)
        {
            var type = target?.GetType() ?? method.DeclaringType;
            if (!interfaceMethod.DeclaringType.IsInterface || !interfaceMethod.DeclaringType.IsAssignableFrom(type))
            {
                return false;
            }
            var map = type.GetInterfaceMap(interfaceMethod.DeclaringType);
            var index = Array.IndexOf(map.InterfaceMethods, interfaceMethod);
            return index >= 0 && map.TargetMethods[index].GetBaseDefinition().MethodHandle == method.GetBaseDefinition().MethodHandle;
        }
    }

    /// <summary>
    /// The handlers of an ExceptionHandlerManager, in the order they were added.
    /// </summary>
    public class ExceptionHandlerCollection
    {
        internal readonly List<MethodExceptionHandlerInfo> MethodHandlers = new List<MethodExceptionHandlerInfo>();
        internal readonly List<Func<Exception, Exception>> ExceptionHandlers = new List<Func<Exception, Exception>>();

        public void Add(Func<Exception, Exception> handler)
        {
            ExceptionHandlers.Add(handler ?? throw new ArgumentNullException(nameof(handler)));
        }

        /// <summary>
        /// The handler is called only for exceptions of type TException.
        /// </summary>
        public void Add<TException>(Func<TException, Exception> handler) where TException : Exception
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }
            ExceptionHandlers.Add(ex => ex is TException tex ? handler(tex) : ex);
        }

        public void AddRange(IEnumerable<MethodExceptionHandlerInfo> handlers)
        {
            MethodHandlers.AddRange(handlers);
        }
    }
}
