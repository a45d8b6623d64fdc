/*
 * Supplies default method-specific handlers and extension helpers that run calls under an
 * exception manager. A static constructor builds, once, the handlers for EventBus.Init(Assembly)
 * and Assembly.GetTypes(). AddDefaults copies them into a manager, along with a handler keyed on
 * ReflectionTypeLoadException. The InvokeWithTarget overloads check their arguments and forward to
 * IExceptionManager.Invoke; the InvokeWithExcepionHandling overloads choose a manager and then
 * call them. HandleExceptionOnAssembly and Handle turn type-load failures into HandledException
 * instances whose messages carry the loader details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Rhythm.EventSourcing;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// 表示 由ExceptionHandlerManager 调用，MethodInvoker 时发生了异常的 通用的调用方法
    /// </summary>
    public static class MethodExceptionHandlerUtility
    {

       
        /// <summary>
        /// Shared by every manager passed to AddDefaults; it is assigned only in the static
        /// constructor, so the reference does not change afterwards.
        /// </summary>
        private readonly static MethodExceptionHandlerInfo[] defaults;

        static MethodExceptionHandlerUtility()
        {
            // Handler for failures inside EventBus.Init(Assembly). The lambda receives the
            // context, the EventBus and the assembly argument, stores its replacement exception in
            // context.ResultException and returns null.
            var eventBusHandler = new MethodExceptionHandlerBuilder<EventBus>()
           .Add((EventBus target, Assembly arg1) => target.Init(arg1), (context, target, arg1) =>
           {
               HandleExceptionOnAssembly(context, arg1, @"An Error occurred when EventBus.Init");
               return null;
           })
             .Build(); ;


            // GetTypes() takes no argument, so the handler's second parameter is the Assembly
            // target itself; HandleExceptionOnAssembly reads its FullName for the message.
            var assemblyHandler = new MethodExceptionHandlerBuilder<Assembly>()
         .Add((Assembly target) => target.GetTypes(), (context, arg1) =>
         {
             HandleExceptionOnAssembly(context, arg1, @"An ReflectionTypeLoadException occurred when call GetTypes()");
             return null;
         })
           .Build();

            // The EventBus handlers come before the Assembly ones in the combined array, and
            // AddDefaults adds them in that order.
            defaults = eventBusHandler.Concat(assemblyHandler).ToArray();
        }


        public static void AddDefaults(ExceptionHandlerManager mgr)
        {
            mgr.Handlers.AddRange(defaults);

            //为了性能不使用表达式转换方法了。 直接了当
            mgr.Handlers.Add<System.Reflection.ReflectionTypeLoadException>(ex =>
            {
                // The exception's own message becomes the prefix. If LoaderExceptions is null or
                // empty, Handle returns ex itself, so the exception passes through unchanged.
                return Handle(ex, ex.Message);
            });
        }

        #region 支持

        /// <summary>
        /// Each InvokeWithTarget overload checks the manager first and then checks the target only
        /// when TTarget is a class. Value types cannot be null, and interface or Nullable&lt;T&gt;
        /// type arguments report IsClass as false, so a null passed through those is not rejected
        /// here.
        /// </summary>
        public static void InvokeWithTarget<TTarget>(this IExceptionManager exceptionManager, TTarget target, Action func)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            exceptionManager.Invoke(target, func);
        }

        public static void InvokeWithTarget<TTarget, TArg1>(this IExceptionManager exceptionManager, TTarget target, Action<TArg1> func, TArg1 arg1)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            exceptionManager.Invoke(target, func, arg1);
        }

        public static TReturn InvokeWithTarget<TTarget, TReturn>(this IExceptionManager exceptionManager, TTarget target, Func<TReturn> func)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            // Invoke's result is cast to TReturn, so it must be a TReturn (or null for a reference
            // type) or the cast throws.
            return (TReturn)exceptionManager.Invoke(target, func);
        }

        public static TReturn InvokeWithTarget<TTarget, TArg1, TReturn>(this IExceptionManager exceptionManager, TTarget target, Func<TArg1, TReturn> func, TArg1 arg1)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            return (TReturn)exceptionManager.Invoke(target, func, arg1);
        }

        /// <summary>
        /// 执行 ExceptionManager.Current.Invoke(target, func, arg1, arg2)
        /// </summary>
        public static TReturn InvokeWithTarget<TTarget, TArg1, TArg2, TReturn>(this IExceptionManager exceptionManager, TTarget target, Func<TArg1, TArg2, TReturn> func, TArg1 arg1, TArg2 arg2)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            return (TReturn)exceptionManager.Invoke(target, func, arg1, arg2);
        }

        /// <summary>
        /// 执行 ExceptionManager.Current.Invoke(target, func, arg1, arg2, arg3)
        /// </summary>
        public static TReturn InvokeWithTarget<TTarget, TArg1, TArg2, TArg3, TReturn>(this IExceptionManager exceptionManager, TTarget target, Func<TArg1, TArg2, TArg3, TReturn> func, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            return (TReturn)exceptionManager.Invoke(target, func, arg1, arg2, arg3);
        }

        /// <summary>
        /// 执行 ExceptionManager.Current.Invoke(target, func, arg1, arg2, arg3, arg4)
        /// </summary>
        public static TReturn InvokeWithTarget<TTarget, TArg1, TArg2, TArg3, TArg4, TReturn>(this IExceptionManager exceptionManager, TTarget target, Func<TArg1, TArg2, TArg3, TArg4, TReturn> func, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            return (TReturn)exceptionManager.Invoke(target, func, arg1, arg2, arg3, arg4);
        }


        /// <summary>
        /// 执行 ExceptionManager.Current.Invoke(target, func, arg1, arg2)
        /// </summary>
        public static void InvokeWithTarget<TTarget, TArg1, TArg2, TReturn>(this IExceptionManager exceptionManager, TTarget target, Action<TArg1, TArg2, TReturn> func, TArg1 arg1, TArg2 arg2)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");

            // This void form returns nothing to the caller; any result from Invoke is discarded.
            exceptionManager.Invoke(target, func, arg1, arg2);
        }

        /// <summary>
        /// 执行 ExceptionManager.Current.Invoke(target, func, arg1, arg2, arg3)
        /// </summary>
        public static void InvokeWithTarget<TTarget, TArg1, TArg2, TArg3, TReturn>(this IExceptionManager exceptionManager, TTarget target, Action<TArg1, TArg2, TArg3, TReturn> func, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");

            exceptionManager.Invoke(target, func, arg1, arg2, arg3);
        }

        /// <summary>
        /// 执行 ExceptionManager.Current.Invoke(target, func, arg1, arg2, arg3, arg4)
        /// </summary>
        public static void InvokeWithTarget<TTarget, TArg1, TArg2, TArg3, TArg4, TReturn>(this IExceptionManager exceptionManager, TTarget target, Action<TArg1, TArg2, TArg3, TArg4, TReturn> func, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            if (exceptionManager == null)
                throw new ArgumentNullException(@"exceptionManager");
            else if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            exceptionManager.Invoke(target, func, arg1, arg2, arg3, arg4);
        }



        /// <summary>
        /// A null class-typed target is rejected before any manager is looked up. The static
        /// Default is read again on each call, and IoC.Default is consulted only while Default is
        /// null.
        /// </summary>
        public static void InvokeWithExcepionHandling<TTarget>(this TTarget target, Action func)
        {
            if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");

            (ExceptionHandlerManager.Default //优先静态变量
                    ?? IoC.Default.Resolve<ExceptionHandlerManager>())
                    .InvokeWithTarget(target, func);
        }


        public static void InvokeWithExcepionHandling<TTarget, TArg1>(this TTarget target, Action<TArg1> func, TArg1 arg1)
        {
            if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");

            (ExceptionHandlerManager.Default //优先静态变量
                    ?? IoC.Default.Resolve<ExceptionHandlerManager>())
                    .InvokeWithTarget(target, func, arg1);
        }


        /// <summary>
        /// Returns whatever InvokeWithTarget yields, so the same TReturn cast rules apply.
        /// </summary>
        public static TReturn InvokeWithExcepionHandling<TTarget, TReturn>(this TTarget target, Func<TReturn> func)
        {
            if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");

            return (ExceptionHandlerManager.Default //优先静态变量
                  ?? IoC.Default.Resolve<ExceptionHandlerManager>()).InvokeWithTarget(target, func);
        }


        public static TReturn InvokeWithExcepionHandling<TTarget, TArg1, TReturn>(this TTarget target, Func<TArg1, TReturn> func, TArg1 arg1)
        {
            if (TypeTable<TTarget>.Type.IsClass && object.ReferenceEquals(target, null))
                throw new ArgumentNullException(@"target");
            return (ExceptionHandlerManager.Default    //优先静态变量
                   ?? IoC.Default.Resolve<ExceptionHandlerManager>()).InvokeWithTarget(target, func, arg1);
        }




        /// <summary>
        /// Passes assembly.GetTypes as a Func&lt;Type[]&gt;, so a failure there goes through the
        /// chosen manager. On a manager given AddDefaults, the Assembly.GetTypes() handler built
        /// above is among its handlers.
        /// </summary>
        public static Type[] GetTypesWithExcepionHandling(this Assembly assembly)
        {
            return InvokeWithExcepionHandling<Assembly, Type[]>(assembly, assembly.GetTypes);
        }



        /// <summary>
        /// Sets context.ResultException in one of three ways, chosen by the caught exception's
        /// type; both calling lambdas then return null.
        /// </summary>
        private static void HandleExceptionOnAssembly(ExceptionContext context,
                Assembly assembly, string msg)
        {
            Exception ex = context.Exception;
            {
                // For msg "An Error occurred when EventBus.Init", ex.Message "Could not load X"
                // and an assembly named App, the result is those three parts on separate lines,
                // the last one reading "(referenced by assembly assembly App, ...)".
                msg = msg + "\r\n" + ex.Message +
                     "\r\n" + "(referenced by assembly assembly " + assembly.FullName + ")";
            }
            // A plain TypeLoadException gets a short message built from TypeName, and the composed
            // msg is dropped. TypeLoadException and ReflectionTypeLoadException are separate
            // SystemException subclasses, so the two tests never both match.
            if (ex is TypeLoadException)
            {
                TypeLoadException tex = (TypeLoadException)ex;
                context.ResultException = new HandledException<TypeLoadException>(
                    "Error load Type '" + tex.TypeName + "'", tex);
                return;
            }
            if (ex is ReflectionTypeLoadException)
            {
                ReflectionTypeLoadException rex = (ReflectionTypeLoadException)ex;
                context.ResultException = Handle(rex, msg);
                return;


            }
            // Any other exception is wrapped with the full composed message, and the original is
            // kept as the inner exception.
            context.ResultException = new HandledException<Exception>(msg, ex);
        }




        /// <summary>
        /// 处理反射程序集时的类加载异常
        /// </summary>
        private static Exception Handle(ReflectionTypeLoadException ex, string msg)
        {
            Exception[] loaderExceptions = ex.LoaderExceptions;
            // With no loader exceptions there is nothing to add, so the original is returned and
            // msg is not used.
            if (loaderExceptions == null || loaderExceptions.Length == 0)
                return ex;
            // Example: loader messages "A" and "B" turn msg into msg +
            // "\r\nLoaderExceptions:[A\r\nB]".
            msg = msg + "\r\nLoaderExceptions:" +
                       "[" + string.Join("\r\n", loaderExceptions.Select(m => m.Message).ToArray()) + "]";
            // A single loader exception becomes the inner exception directly, which puts its type
            // and stack one level down. With several, the original is kept as the inner exception,
            // so all of them stay reachable through its LoaderExceptions.
            if (loaderExceptions.Length == 1)
                return new HandledException<ReflectionTypeLoadException>(msg, loaderExceptions[0]);
            return new HandledException<ReflectionTypeLoadException>(msg, ex);
        }

        #endregion


    }
}
