using System;
using System.ComponentModel;
using System.Diagnostics;
using Rhythm.Data;

namespace Rhythm.Data
{
    /// <summary>
    /// 描述一个基本实体类型。
    /// </summary>
    /// <typeparam name="TIdentity">唯一编号数据类型。</typeparam>
    [DebuggerDisplay("Id = {Id}")]
    public abstract class EntityBase<TIdentity> : IEntity, IEntity<TIdentity>
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public virtual TIdentity Id
        {
            // Virtual so that NHibernate can create lazy proxies; that requirement applies to
            // every member here.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        object IEntity.Id
        {
            get
            {
                return this.Id;
            }

            set
            {
                // An explicit cast: a value of a different boxed type throws InvalidCastException,
                // and null throws when TIdentity is a value type.
                this.Id = (TIdentity)value;
            }
        }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>The created by.</value>
        [DisplayName("创建人")]
        public virtual User CreatedBy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the modified by.
        /// </summary>
        /// <value>The modified by.</value>
        [DisplayName("修改人")]
        public virtual User ModifiedBy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the deleted by.
        /// </summary>
        /// <value>The deleted by.</value>
        [DisplayName("删除人")]
        public virtual User DeletedBy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the created at.
        /// </summary>
        /// <value>The created at.</value>
        [DisplayName("创建时间")]
        public virtual DateTime? CreatedAt
        {
            // Nullable: it stays null until set, and nothing in this class sets it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the modified at.
        /// </summary>
        /// <value>The modified at.</value>
        [DisplayName("修改时间")]
        public virtual DateTime? ModifiedAt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the deleted at.
        /// </summary>
        /// <value>The deleted at.</value>
        [DisplayName("删除时间")]
        public virtual DateTime? DeletedAt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        [DisplayName("是否删除")]
        public virtual bool IsDeleted
        {
            // Kept separately from DeletedAt. Nothing here keeps the two consistent.
            get;
            set;
        }
    }
}
