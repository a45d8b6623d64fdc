/*
 * Event state whose Name is always the fixed text "Success".
 */
using Rhythm.EventSourcing;

namespace Rhythm.EventSourcing
{
    public class SuccessEventState : IEventState
    {
        public string Name => "Success";
    }
}
