/*
 * Finds the mapped entity type of an object that may be an NHibernate proxy. It checks for
 * field-interception proxies first, then lazy-loading proxies, and otherwise uses the runtime
 * type.
 */
using NHibernate.Proxy;
using NHibernate.Intercept;
using System;
using NHibernate.Proxy.DynamicProxy;

namespace Rhythm
{
    /// <summary>
    /// 持久化对象工具
    /// </summary>
    public static class PersistentUtility
    {
        /// <summary>
        /// 获取实体类型，除去动态代理。
        /// </summary>
        /// <param name="persistentObj"></param>
        /// <returns></returns>
        public static Type GetPersistentObjectType(object persistentObj)
        {
            if (persistentObj is IProxy)
            {
                // For a field-interception proxy, the field interceptor's MappedClass names the
                // entity when it is available.
                var fieldInterceptor = ((IProxy)persistentObj).Interceptor as DefaultDynamicLazyFieldInterceptor;
                if (fieldInterceptor != null && fieldInterceptor.FieldInterceptor != null && fieldInterceptor.FieldInterceptor.MappedClass != null)
                {
                    return fieldInterceptor.FieldInterceptor.MappedClass;
                }
                // Otherwise the proxy class is taken to derive directly from the entity, so its
                // base type is returned.
                return persistentObj.GetType().BaseType;
            }
            if (persistentObj is INHibernateProxy)
            {
                // The lazy initializer knows the persistent class without loading the proxied
                // entity.
                return ((INHibernateProxy)persistentObj).HibernateLazyInitializer.PersistentClass;
            }

            return persistentObj.GetType();
        }
    }
}
