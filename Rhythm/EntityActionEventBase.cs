/*
 * Shared base for entity events. The static constructor runs once per closed TEntity type and
 * caches that type's display name, which derived events put into their Message text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhythm.Reflection;

namespace Rhythm
{
    public abstract class EntityActionEventBase<TEntity> : Event where TEntity : class, System.IFormattable
    {
        static readonly Type entityType;
        protected static readonly string entityDisplayName;

        static EntityActionEventBase()
        {
            EntityActionEventBase<TEntity>.entityType = typeof(TEntity);
            var disName = EntityActionEventBase<TEntity>.entityType.GetAttribute<TypeDisplayAttribute>(true);
            // Inherited attributes are searched too. Without a TypeDisplayAttribute the plain CLR
            // type name is used; otherwise the attribute's formatted name for the type is used.
            EntityActionEventBase<TEntity>.entityDisplayName = disName == null ? EntityActionEventBase<TEntity>.entityType.Name : disName.GetFormatedName(EntityActionEventBase<TEntity>.entityType);
        }
    }
}
