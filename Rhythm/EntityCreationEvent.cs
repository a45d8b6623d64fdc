/*
 * Event raised for a created entity. Message joins the cached display name with the entity's
 * "EventTitle" text, which for User is its Username.
 */
using System.ComponentModel.DataAnnotations;

namespace Rhythm
{
    [TypeDisplay(Name = "新增<`1>")]
    public class EntityCreationEvent<TEntity> : EntityActionEventBase<TEntity>
        where TEntity : class, System.IFormattable
    {
        public TEntity Entity { get; private set; }

        public EntityCreationEvent(TEntity entity)
        {
            this.Entity = entity;
        }

        public override string Message
        {
            get { return StringUtility.Format("新增{0}#{1}", entityDisplayName, Entity.ToString("EventTitle",null)); }
        }
    }
}
