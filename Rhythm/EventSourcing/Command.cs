/*
 * Defines a command as an event that carries a typed Input and Output and whose message is its
 * full type name, plus a small holder for an EventHandlerInfo.
 */
using System;
using System.Diagnostics;

namespace Rhythm.EventSourcing
{
    using System.ComponentModel;

    [Serializable]
    public abstract class Command<TInput, TOutput> : Event, ICommand<TInput, TOutput>
    {
        public Command() { }
        [DebuggerStepThrough]
        public Command(IContext context) : base(context) { }
        [DebuggerStepThrough]
        public Command(Event @event) : base(@event) { }

        public TInput Input { get; set; }

        /// <summary>
        /// The untyped setters cast to the generic types, so a value of another type throws
        /// InvalidCastException.
        /// </summary>
        object ICommand.Output { get => Output; set => Output = (TOutput)value; }
        object ICommand.Input { get => Input; set => Input = (TInput)value; }
        [ReadOnly(true)]
        public TOutput Output { get; set; }

        public override string Message => GetType().FullName;
    }

    class OnSubscribeEvent
    {
        public EventHandlerInfo Info;
    }
}
