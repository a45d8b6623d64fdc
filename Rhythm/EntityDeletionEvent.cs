/*
 * Event raised for a deleted entity. Message names the entity type and identifies the deleted item
 * by its "EventTitle" text.
 */
using System.ComponentModel.DataAnnotations;

namespace Rhythm
{
    [TypeDisplay(Name = "删除<`1>")]
    public class EntityDeletionEvent<TEntity> : EntityActionEventBase<TEntity>
        where TEntity : class, System.IFormattable
    {
        public EntityDeletionEvent(TEntity entity)
        {
            this.Entity = entity;
        }

        public TEntity Entity { get; private set; }

        public override string Message
        {
            get
            {
                // The entity's title is preferred, and the stored id is the fallback. When neither
                // is present, Message is null.
                if (Entity != null)
                    return StringUtility.Format("删除{0}#{1}", entityDisplayName, Entity.ToString("EventTitle", null));
                if (entityId != null)
                    return StringUtility.Format("删除{0}#{1}", entityDisplayName, entityId);
                return null;
            }
        }

        object entityId;
    }
}
