/*
 * Carries an error raised while handling an event, optionally with the event object and its type,
 * and keeps both through binary serialization under their property names.
 */
namespace Rhythm
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class EventErrorException : Exception
    {
        public EventErrorException()
        {
        }

        public EventErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public EventErrorException(string message, Exception innerException, Type eventType)
            : this(message, innerException)
        {
            this.EventType = eventType;
        }

        public EventErrorException(string message, Exception innerException, object @event)
            : this(message, innerException)
        {
            this.Event = @event;
            // The type is taken from the runtime object, so a null event throws here.
            this.EventType = @event.GetType();
        }

        protected EventErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.EventType = (Type)info.GetValue(nameof(this.EventType), typeof(Type));
            // EventType is read first so that Event can be read as that type, with object used
            // when no type was stored.
            this.Event = info.GetValue(nameof(this.Event), this.EventType ?? typeof(object));
        }

        public Type EventType { get; set; }

        public object Event { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written under the same names the serialization constructor reads back.
            info.AddValue(nameof(this.EventType), this.EventType);
            info.AddValue(nameof(this.Event), this.Event);
        }
    }
}
