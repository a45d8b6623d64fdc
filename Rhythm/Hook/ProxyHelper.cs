/*
 * Creates Castle proxies and proxy types for the hook system through one shared ProxyGenerator.
 * The ProxyDisabled switch, also checked by AopUtility, turns proxying off: CreateProxy then
 * returns a plain instance and the other two methods return null. Sealed types cannot be proxied,
 * so all three methods return null for them when proxying is on.
 */
using Castle.Core.Internal;
using Castle.DynamicProxy;
using System;
using System.Globalization;

namespace Rhythm.Hook
{
    public class ProxyHelper
    {
        private static bool proxyDisabled = false;

        static readonly CultureInfo culture = CultureInfo.InvariantCulture;

        // One generator, and so one proxy type cache, is shared by every call.
        static readonly ProxyGenerator generator = new ProxyGenerator();

        /// <summary>
        /// 代理功能是否禁用
        /// </summary>
        public static bool ProxyDisabled
        {
            get
            {
                return proxyDisabled;
            }
            set
            {
                proxyDisabled = value;
            }
        }

        /// <summary>
        /// Interfaces get a proxy without a target, so the interceptors must produce every result.
        /// Classes get a subclass proxy, which needs a constructor Castle can call. With proxying
        /// off, Activator.CreateInstance needs a public parameterless constructor.
        /// </summary>
        internal static object CreateProxy(Type typeToProxy,IInterceptor[] interceptors)
        {
            if (ProxyDisabled)
            {
                return Activator.CreateInstance(typeToProxy);
            }
            if (typeToProxy.IsSealed)
            {
                return null;
            }
            if (typeToProxy.IsInterface)
            {
                return generator.CreateInterfaceProxyWithoutTarget(typeToProxy, interceptors);
            }
            return generator.CreateClassProxy(typeToProxy, interceptors);
        }
        /// <summary>
        /// Builds only the proxy type, with no extra interfaces and default options; no instance is
        /// created.
        /// </summary>
        internal static Type CreateProxyType(Type typeToProxy, IInterceptor[] interceptors)
        {
            if (ProxyDisabled)
            {
                return null;
            }
            if (typeToProxy.IsSealed)
            {
                return null;
            }
            if (typeToProxy.IsInterface)
            {
                return generator.ProxyBuilder.CreateInterfaceProxyTypeWithoutTarget(typeToProxy, Type.EmptyTypes, ProxyGenerationOptions.Default);
            }
            return generator.ProxyBuilder.CreateClassProxyType(typeToProxy, Type.EmptyTypes, ProxyGenerationOptions.Default);
        }
        /// <summary>
        /// Calls are forwarded to the given target. Only class proxy failures are wrapped in
        /// ComponentCreateProxyException, whose message names the target's type; interface proxy
        /// errors propagate as thrown.
        /// </summary>
        internal static object CreateProxyWithTarget(Type typeToProxy, object target, IInterceptor[] interceptors)
        {
            if (ProxyDisabled)
            {
                return null;
            }
            if (typeToProxy.IsSealed)
            {
                return null;
            }
            object proxy = null;
            if (typeToProxy.IsInterface)
            {
                proxy = generator.CreateInterfaceProxyWithTarget(typeToProxy, target, interceptors);
            }
            else
            {
                try
                {
                    proxy = generator.CreateClassProxyWithTarget(typeToProxy, target, interceptors);
                }
                catch (Exception ex)
                {
                    throw new ComponentCreateProxyException(string.Format(culture, "创建 \"{0}\" 实例的代理失败：{1}\r\n请检查您传入的对象是否具有公共的无参构造函数。", target.GetType().FullName, ex.Message), ex);
                }
            }
            return proxy;
        }

    }
}
