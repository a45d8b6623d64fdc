using FluentNHibernate;
using FluentNHibernate.Mapping;
using FluentNHibernate.MappingModel;

namespace Rhythm.Data
{
    /// <summary>
    /// Base of the fluent class maps of the entities.
    /// </summary>
    public class ClassMapBase<T> : ClassMap<T>
    {
        public ClassMapBase()
        {
        }

        public ClassMapBase(AttributeStore attributes, MappingProviderStore providers) : base(attributes, providers)
        {
        }
    }
}
