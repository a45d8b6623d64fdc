/*
 * Command that creates an object from a TInput and yields a formattable TOutput. It can be built
 * empty or from an existing event.
 */
using System;

namespace Rhythm.EventSourcing
{
    [TypeDisplay(Name = "Create<`1>")]
    public class CreateObjectCommand<TInput, TOutput> : Command<TInput, TOutput>, ICreateObjectCommand<TInput, TOutput> where TOutput : IFormattable
    {
        public CreateObjectCommand()
        {
        }

        public CreateObjectCommand(Event @event) : base(@event)
        {
        }

		/// <summary>
		/// Uses the simple type name, so TInput OrderInput gives "Create OrderInput", and a generic
		/// input shows its backtick arity, such as "List`1".
		/// </summary>
		public override string Message => "Create " + typeof(TInput).Name;
    }
}
