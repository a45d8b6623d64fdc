/*
 * Castle interceptor that runs hooks, a logging context, error handling and transactions around
 * each proxied call. Intercept first hands the call to any hooks registered in HookTable<abstract
 * type>.Instance, with Proceed as the last step. Proceed builds per-method metadata on first use,
 * formats a call description from the template, then either wraps the call in a transaction or
 * runs it inside a logging context. In both paths the call goes through the exception manager when
 * one is given, otherwise straight to the target.
 */
using System;
using System.Reflection;
using System.Data;
using Rhythm.Logging;
using System.Text;
using Castle.DynamicProxy;
using Rhythm.Transaction;
using System.Collections.Generic;
using System.Globalization;
using Rhythm.Reflection;
using Rhythm.ErrorHandling;

namespace Rhythm.Hook
{
    internal sealed class Interceptor : IInterceptor
    {
        private IHookTable hooktable;
        private static readonly Type hookTableBaseType = typeof(HookTable<>);
        private readonly IExceptionManager exController;
        /// <summary>
        /// 只读字段，是未经 <see cref="String.Format(IFormatProvider,String,Object[])"/> 处理的原始方法调用表达式。
        /// 设计此表达式为了系统性能。
        /// </summary>
        private readonly string invocationMessageFormat;

        private ITransactionFactory transactionFactory;
        /// <summary>
        /// Metadata by MethodInfo, filled by Initialize. methodKeyMetadatas holds the same entries
        /// under their ReflectionUtility key for methods whose MethodInfo does not match.
        /// </summary>
        private Dictionary<MethodInfo, MethodMetadata> methodRefMetadatas;
        private Dictionary<string, MethodMetadata> methodKeyMetadatas;
        private ILogger logger;
        /// <summary>
        /// Set after the first Proceed builds the metadata maps; until then both maps are null.
        /// </summary>
        private bool hasInited;
        private static readonly CultureInfo culture = CultureInfo.InvariantCulture;
        private Type abstractType;
        private Type implType;

        public Interceptor(Type abstractType,Type implType, ITransactionFactory txFactory, IExceptionManager exceptionController, string invocationMessageFormat)
        {
            if (abstractType == null)
            {
                throw new ArgumentNullException("abstractType");
            }
            if (txFactory == null)
            {
                throw new ArgumentNullException("txFactory");
            }
            this.abstractType = abstractType;
            this.implType = implType;
            this.exController = exceptionController;
            this.transactionFactory = txFactory;
            this.invocationMessageFormat = invocationMessageFormat;
            var hooktable = GetHookTable(abstractType);
            this.hooktable = hooktable;
        }

        /// <summary>
        /// Reads the public static Instance field of HookTable&lt;abstractType&gt;, so every
        /// interceptor for that type shares one table with HookManager.Of. A missing field raises
        /// MissingMethodException.
        /// </summary>
        static IHookTable GetHookTable(Type abstractType)
        {
            var injectableType = hookTableBaseType.MakeGenericType(abstractType);
            var instance = injectableType.GetField("Instance",BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty);
            if (instance == null)
            {
                throw new MissingMethodException(injectableType.FullName, "get_Instance");
            }
            return (IHookTable)instance.GetValue(null);
        }

        /// <summary>
        /// Collects instance methods, public and non-public, from the type and each base type. A
        /// MethodInfo already seen is skipped, but key entries are overwritten, so a base type's
        /// method with the same key replaces the derived one in the key map. For an interface the
        /// loop covers only the interface itself, since its BaseType is null.
        /// </summary>
        private void Initialize(Type targetType)
        {
            if (logger == null)
            {
                logger = Log.For(targetType);
            }
            var methodMetadataDictionary = new Dictionary<MethodInfo, MethodMetadata>(20);
            var methodKeynMetadataDictionary = new Dictionary<string, MethodMetadata>(20);

            var type = targetType;
            do
            {
                var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.Instance);

                if (methods != null && methods.Length > 0)
                {
                    for (int j = 0; j < methods.Length; j++)
                    {
                        var method = methods[j];
                        if (!methodMetadataDictionary.ContainsKey(method))
                        {
                            var methodMetadata = GetMethodMethodMetadata(method);
                            methodMetadataDictionary.Add(method, methodMetadata);
                            methodKeynMetadataDictionary[ReflectionUtility.GetKey(method)] = methodMetadata;
                        }
                    }
                }

                type = type.BaseType;
            } while (type != null);

            this.methodRefMetadatas = methodMetadataDictionary;
            this.methodKeyMetadatas = methodKeynMetadataDictionary;
        }
        /// <summary>
        /// Reads TransactionalAttribute, including inherited ones. An isolation level left at the
        /// enum's zero value becomes null, so the transaction begins without a level; a level such
        /// as ReadCommitted is kept.
        /// </summary>
        static MethodMetadata GetMethodMethodMetadata(MethodInfo method)
        {
            var tx = method.GetAttribute<TransactionalAttribute>(true);
            MethodMetadata meta = default(MethodMetadata);
            meta.Method = method;
            meta.Parameters = method.GetParameters();
            meta.IsTransactional = tx != null;
            meta.IsolationLevel = tx == null ? null : tx.IsolationLevel == default(System.Data.IsolationLevel) ? null : new IsolationLevel?(tx.IsolationLevel);
            return meta;
        }
        /// <summary>
        /// With no hooks the call proceeds at once. Otherwise only the first hook is called
        /// directly, and it receives a HookedInvocation built from the hook list, the index 1 and
        /// Proceed.
        /// </summary>
        public void Intercept( IInvocation invocation)
        {
            var hooks = hooktable.GetHooks(invocation.Method);
            if (hooks == null || hooks.Count == 0)
            {
                Proceed(invocation);
            }
            else
            {
                hooks[0](new HookedInvocation(invocation, hooks, 1, (inv) => Proceed(inv)));
            }
        }
        private void Proceed( IInvocation invocation)
        {
            var method = invocation.MethodInvocationTarget;
            var args = invocation.Arguments;
            var targetType = invocation.TargetType;
            // Metadata is built from implType when one is given, else from abstractType, never
            // from the runtime target type.
            if (!this.hasInited)
            {
                Initialize(implType ?? abstractType);
                this.hasInited = true;
            }
            // 查找 method 所对应的 MethodMetadata
            MethodMetadata attribute;
            // Generic methods bypass the maps and have their metadata built on every call.
            if (method.IsGenericMethod)
            {
                attribute = GetMethodMethodMetadata(method);
            }
            else if (!methodRefMetadatas.TryGetValue(method, out attribute))
            {
                var key = ReflectionUtility.GetKey(method);
                if (!methodKeyMetadatas.TryGetValue(key, out attribute))
                {
                    // Fallback metadata has no parameters and is not transactional, so the message
                    // shows empty parentheses and the call runs without a transaction.
                    attribute = new MethodMetadata() { Method = method };
                }
            }
            var parameters = attribute.Parameters;
            var msg = GetMethodString(targetType, method, args, parameters);
            // 若方法具有事务属性
            if (attribute.IsTransactional)
            {
                ProcTransactional(invocation, method, attribute, msg);
            }
            else
            {
                // The call runs inside a logger context opened with the call description, which is
                // closed when the call returns or throws.
                using (logger.BeginContext(msg, System.Diagnostics.TraceOptions.DateTime))
                {
                    if (exController != null)
                    {
                        exController.Invoke(invocation);
                    }
                    else
                    {
                        invocation.Proceed();
                    }
                }
            }
        }
        /// <summary>
        /// For example, template "${Class}.${Method}(${Parameters})" with class OrderService,
        /// method Save and args [5, null] for parameters id and note gives
        /// "OrderService.Save(id:5,note:null)". Without arguments or parameter data the placeholder
        /// is removed, giving "OrderService.Save()".
        /// </summary>
        private StringBuilder GetMethodString(Type targetType, MethodInfo method, object[] args, ParameterInfo[] parameters)
        {
            var msgBuilder = new StringBuilder(invocationMessageFormat);
            msgBuilder.Replace("${Class}", targetType.Name);
            msgBuilder.Replace("${Method}", method.Name);
            if (args != null && args.Length > 0 && parameters != null)
            {
                if (args.Length == 1)
                {
                    string param = string.Format(culture, "{0}:{1}", parameters[0].Name, args[0] == null ? "null" : args[0].ToString());
                    msgBuilder.Replace("${Parameters}", param);
                }
                else
                {
                    string param = "";
                    for (int i = 0; i < args.Length - 1; i++)
                    {
                        param += string.Format(culture, "{0}:{1},", parameters[i].Name, args[i] == null ? "null" : args[i].ToString());
                    }
                    int n = args.Length - 1;
                    param += string.Format(culture, "{0}:{1}", parameters[n].Name, args[n] == null ? "null" : args[n].ToString());
                    msgBuilder.Replace("${Parameters}", param);
                }
            }
            else
            {
                msgBuilder.Replace("${Parameters}", null);
            }

            return msgBuilder;
        }

        /// <summary>
        /// The order matters: the transaction begins before the call and commits only after it
        /// returns. Commit sits inside the try, so a failed commit is also rolled back. A begin
        /// failure is wrapped in TransactionException naming the method, with the original
        /// exception as its inner exception.
        /// </summary>
        private void ProcTransactional(IInvocation invocation, MethodInfo method, MethodMetadata attribute, StringBuilder msg)
        {
            ITransaction tx = null;
            try
            {
                tx = attribute.IsolationLevel == null ?
                       transactionFactory.BeginTransaction() :
                       transactionFactory.BeginTransaction(attribute.IsolationLevel.Value);
            }
            catch (Exception ex)
            {
                ex.AddInvocationTrace(msg);
                throw new TransactionException(string.Format(culture, "事务启动失败，在 \"{0}.{1}\" ，详细信息请查看 InnerException 属性。", method.DeclaringType.FullName, method.Name), ex);
            }

            try
            {
                if (exController != null)
                {
                    exController.Invoke(invocation);
                }
                else
                {
                    invocation.Proceed();
                }

                tx.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back unless the transaction already has, then flags the first IContext
                // argument, or WorkContext.Current, with "__TransactionalException". It then adds
                // the call description to the exception and rethrows it with its stack intact.
                if (!tx.WasRolledBack)
                {
                    tx.Rollback();
                }

                var context = GetContext(invocation) ?? WorkContext.Current;
                if (context != null)
                {
                    context.Items["__TransactionalException"] = "1";
                }
                ex.AddInvocationTrace(msg);
                throw;
            }
            finally
            {
                // tx is non-null here, because a begin failure has already left the method.
                // Disposal runs after the commit or the rollback.
                if (tx != null)
                {
                    tx.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the first argument that is an IContext, or null when there is none.
        /// </summary>
        private static IContext GetContext(IInvocation invocation)
        {
            var args = invocation.Arguments;
            if (args != null)
            {
                int n = args.Length;
                for (int i = 0; i < n; i++)
                {
                    var ctx = args[i] as IContext;
                    if (ctx != null)
                    {
                        return ctx;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The default value is non-transactional, with a null Method and null Parameters.
        /// </summary>
        struct MethodMetadata
        {
            public bool IsTransactional;
            /// <summary>
            /// 方法定义信息
            /// </summary>
            public MethodInfo Method;
            /// <summary>
            /// 方法参数列表
            /// </summary>
            public ParameterInfo[] Parameters;
            public IsolationLevel? IsolationLevel;
            public override string ToString()
            {
                return string.Format(culture, "Method:{0},IsTransactional:{1}", Method == null ? "" : Method.Name.ToString(), IsTransactional.ToString());
            }
        }
    }
}
