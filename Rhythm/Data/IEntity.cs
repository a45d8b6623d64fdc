/*
 * Common shape of persisted entities: an identifier, who created, modified and deleted each one
 * and when, and a soft-delete flag. The generic form hides the object Id behind a typed one.
 */
using System;

namespace Rhythm.Data
{
    /// <summary>
    /// 类型的主键必须是引用类型，要获得值类型主键实体类型，需要自行实现 <see cref="IEntity{TIdentity}"/> 接口
    /// </summary>
    public interface IEntity
    {
        object Id { get; set; }

        User CreatedBy { get; set; }

        User ModifiedBy { get; set; }

        User DeletedBy { get; set; }

        DateTime? CreatedAt { get; set; }

        DateTime? ModifiedAt { get; set; }

        DateTime? DeletedAt { get; set; }

        bool IsDeleted { get; set; }
    }

    /// <summary>
    /// 类型的主键可以是值类型
    /// </summary>
    public interface IEntity<TIdentity> : IEntity
    {
        new TIdentity Id { get; set; }
    }
}
