using FluentNHibernate.Mapping;
using FluentNHibernate.MappingModel;
using FluentNHibernate.MappingModel.ClassBased;

namespace Rhythm.Data
{
    /// <summary>
    /// 定义实体映射基类.
    /// </summary>
    /// <typeparam name="TEntity">实体类型.</typeparam>
    /// <typeparam name="TIdentity">编码类型.</typeparam>
    public class EntityMapBase<TEntity, TIdentity> : ClassMapBase<TEntity>
        where TEntity : IEntity<TIdentity>
    {
        /// <summary>
        /// The providers.
        /// </summary>
        private readonly MappingProviderStore providers;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMapBase&lt;TEntity, TIdentity&gt;" /> class.
        /// </summary>
        public EntityMapBase()
            : this(new AttributeStore(), new MappingProviderStore())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMapBase&lt;TEntity, TIdentity&gt;"/> class.
        /// </summary>
        /// <param name="attributes">The attribute store.</param>
        /// <param name="providers">The provider store.</param>
        public EntityMapBase(AttributeStore attributes, MappingProviderStore providers) 
            : base(attributes, providers)
        {
            // The provider store is kept in a field; the same instance is also passed to the base
            // class.
            this.providers = providers;

            // Every entity mapped from this base gets these identity and audit columns. Subclasses
            // should not map them again.
            this.Id(x => x.Id);

            this.Map(x => x.IsDeleted);

            this.Map(x => x.CreatedAt);
            // The creator, modifier and deleter are foreign-key references to User in the
            // CreatedById, ModifiedById and DeletedById columns, not stored names.
            this.References(x => x.CreatedBy)
                .Column("CreatedById");

            this.Map(x => x.ModifiedAt);
            this.References(x => x.ModifiedBy)
                .Column("ModifiedById");

            // Soft-delete data lives in IsDeleted, DeletedAt and DeletedBy. Nothing in this
            // mapping filters deleted rows out.
            this.Map(x => x.DeletedAt);
            this.References(x => x.DeletedBy)
                .Column("DeletedById");
        }
    }
}
