using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// The state of one handled exception: a handler that leaves ResultException null has handled
    /// it, otherwise ResultException is thrown in its place.
    /// </summary>
    public class ExceptionContext
    {
        public Exception Exception { get; set; }

        public Exception ResultException { get; set; }
    }

    /// <summary>
    /// A handler for exceptions thrown by one method of a target type.
    /// </summary>
    public class MethodExceptionHandlerInfo
    {
        public Type TargetType { get; set; }

        public MethodInfo Method { get; set; }

        public Func<ExceptionContext, object, object[], object> Handler { get; set; }
    }

    /// <summary>
    /// Builds method handlers from expressions naming the called method.
    /// </summary>
    public class MethodExceptionHandlerBuilder<TTarget>
    {
        private readonly List<MethodExceptionHandlerInfo> handlers = new List<MethodExceptionHandlerInfo>();

        public MethodExceptionHandlerBuilder<TTarget> Add<T1>(Expression<Action<TTarget, T1>> method, Func<ExceptionContext, TTarget, T1, object> handler)
        {
            return Add(method, (context, target, args) => handler(context, (TTarget)target, (T1)args[0]));
        }

        public MethodExceptionHandlerBuilder<TTarget> Add<TReturn>(Expression<Func<TTarget, TReturn>> method, Func<ExceptionContext, TTarget, object> handler)
        {
            return Add(method, (context, target, args) => handler(context, (TTarget)target));
        }

        private MethodExceptionHandlerBuilder<TTarget> Add(LambdaExpression method, Func<ExceptionContext, object, object[], object> handler)
        {
            if (!(method.Body is MethodCallExpression call))
            {
                throw new ArgumentException("The expression must call a method of " + typeof(TTarget).FullName, nameof(method));
            }
            handlers.Add(new MethodExceptionHandlerInfo
            {
                TargetType = typeof(TTarget),
                Method = call.Method,
                Handler = handler
            });
            return this;
        }

        public IEnumerable<MethodExceptionHandlerInfo> Build()
        {
            return handlers.ToArray();
        }
    }
}
