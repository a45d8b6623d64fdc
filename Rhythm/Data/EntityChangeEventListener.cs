/*
 * Marks a session as changed whenever NHibernate raises a save-or-update or delete event for it.
 * Every handler, synchronous or asynchronous, calls SetChanged. SetChanged raises the HasChange
 * flag on the session's interceptor, so the listener itself holds no state and the flag is kept
 * per session.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NHibernate.Event;
using NHibernate.Persister.Entity;

namespace Rhythm.Data
{
    /// <summary>
    /// 实体改变侦听器，用于侦听实体的插入、更新、删除的事件。
    /// </summary>
    public sealed class EntityChangeEventListener : ISaveOrUpdateEventListener, IDeleteEventListener
    {
        void ISaveOrUpdateEventListener.OnSaveOrUpdate(SaveOrUpdateEvent @event)
        {
            SetChanged(@event);
        }

        void IDeleteEventListener.OnDelete(DeleteEvent @event, ISet<object> transientEntities)
        {
            SetChanged(@event);
        }

        private static void SetChanged(AbstractEvent @event)
        {
            // The flag is raised only when the session was opened with an interceptor that
            // implements IEntityChangeInterceptor. With any other interceptor the event passes
            // without effect, and nothing in this listener ever clears the flag.
            if (@event.Session.Interceptor is IEntityChangeInterceptor interceptor)
            {
                interceptor.HasChange = true;
            }
        }

        void IDeleteEventListener.OnDelete(DeleteEvent @event)
        {
            SetChanged(@event);
        }

        public Task OnDeleteAsync(DeleteEvent @event, CancellationToken cancellationToken)
        {
            SetChanged(@event);
            // The work is synchronous, so an already completed task is returned and no new task is
            // started.
            return Task.CompletedTask;
        }

        public Task OnDeleteAsync(DeleteEvent @event, ISet<object> transientEntities, CancellationToken cancellationToken)
        {
            SetChanged(@event);
            return Task.CompletedTask;
        }

        public Task OnSaveOrUpdateAsync(SaveOrUpdateEvent @event, CancellationToken cancellationToken)
        {
            SetChanged(@event);
            return Task.CompletedTask;
        }
    }
}
