/*
 * Event that carries a component of type T; its message names T's full type name.
 */
namespace Rhythm
{
    public class BeginLifecycle<T>:Event
    {
        public T Component { get; set; }


        public override string Message
        {
            get { return "BeginLifecycle for " + typeof(T).FullName; }
        }
    }
}
