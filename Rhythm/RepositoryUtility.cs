/*
 * Holds the open generic types used to build repository service types, and caches IRepository<T>
 * closed over each entity type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using Castle.Core;
using Castle.MicroKernel.Registration;
using Rhythm.Data;
using Rhythm.ErrorHandling;
using Rhythm.Transaction;

namespace Rhythm {
    class RepositoryUtility {

        public static readonly Type reposInterfaceGeneric = typeof(IRepository<>);
        private static readonly ConcurrentDictionary<Type, Type> reposInterfaceGenericCache = new ConcurrentDictionary<Type, Type>();
        public static readonly Type reposBaseGeneric = typeof(RepositoryBase<>);
        public static readonly Type queryProviderGeneric = typeof(IXQueryProvider<>);

        /// <summary>
        /// The cache avoids repeated MakeGenericType calls. If two threads miss at the same moment,
        /// both build the type and TryAdd keeps the first, but both hold the same Type, because a
        /// closed generic type has one Type object per runtime.
        /// </summary>
        public static Type GetInterfaceType(Type entityType) {
            if (reposInterfaceGenericCache.TryGetValue(entityType, out var interfaceType)) {
                return interfaceType;
            }

            interfaceType = reposInterfaceGeneric.MakeGenericType(entityType);
            reposInterfaceGenericCache.TryAdd(entityType, interfaceType);
            return interfaceType;
        }
    }
}
