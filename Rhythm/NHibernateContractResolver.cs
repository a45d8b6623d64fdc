using System;
using Newtonsoft.Json.Serialization;
using NHibernate.Proxy;

namespace Rhythm
{
    /// <summary>
    /// Serializes an NHibernate proxy as its entity type, without the proxy's own members.
    /// </summary>
    public class NHibernateContractResolver : DefaultContractResolver
    {
        public NHibernateContractResolver()
        {
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            if (typeof(INHibernateProxy).IsAssignableFrom(objectType) && objectType.BaseType != null)
            {
                return base.CreateContract(objectType.BaseType);
            }
            return base.CreateContract(objectType);
        }
    }
}
