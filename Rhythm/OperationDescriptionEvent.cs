/*
 * An event carrying a descriptive message; when built without one, or with null, Message returns
 * the class name instead.
 */
namespace Rhythm
{
    /// <summary>
    /// 说明
    /// </summary>
    public class OperationDescriptionEvent : Event
    {
        public OperationDescriptionEvent()
        {
        }

        public OperationDescriptionEvent(string message)
        {
            this.message = message;
        }

        private string message;

        public override string Message => this.message ?? "OperationDescriptionEvent";
    }
}
