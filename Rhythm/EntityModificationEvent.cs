using System.ComponentModel.DataAnnotations;

namespace Rhythm
{
    /// <summary>
    /// Event raised for an edited entity. It holds the new state and, when supplied, the previous
    /// one, so Message can show a title change.
    /// </summary>
    [TypeDisplay(Name = "编辑<`1>")]
    public class EntityModificationEvent<TEntity> : EntityActionEventBase<TEntity>
        where TEntity : class, System.IFormattable
    {

        public TEntity New { get; private set; }
        public TEntity Old { get; private set; }

        public EntityModificationEvent(TEntity @new)
        {
            New = @new;
        }

        public EntityModificationEvent(TEntity @new, TEntity old)
        {
            Old = old;
            New = @new;
        }

        public override string Message
        {
            get
            {
                // New must be non-null, because it is formatted before Old is checked.
                var title = New.ToString("EventTitle", null);
                if (Old == null)
                    return StringUtility.Format("编辑{0}#{1}", entityDisplayName, title);

                var oldTitle = Old.ToString("EventTitle", null);
                // Only a title that actually changed is shown as old->new. For example, Username
                // "a" changed to "b" gives "...#a->b", while an equal title shows just "...#b".
                if (oldTitle != title)
                    return StringUtility.Format("编辑{0}#{1}->{2}", entityDisplayName, oldTitle, title);

                return StringUtility.Format("编辑{0}#{1}", entityDisplayName, title);
            }
        }
    }
}
