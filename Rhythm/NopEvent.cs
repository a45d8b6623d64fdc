/*
 * An event that carries only a message, which defaults to its class name.
 */
namespace Rhythm
{
    public class NopEvent : Event
    {
        public NopEvent()
        {
        }

        public NopEvent(string message)
        {
            this.message = message;
        }

        private string message;

        public override string Message => this.message ?? "NopEvent";
    }
}
