/*
 * Command interfaces: a command is an event that also carries an input and an output.
 */
namespace Rhythm.EventSourcing
{
    public interface ICommand : IEvent
    {
        object Input { get; set; }

        object Output { get; set; }
    }

    public interface ICommand<TInput, TOutput> : ICommand
    {
        /// <summary>
        /// These typed members hide the untyped ones of ICommand, so an implementation must supply
        /// both.
        /// </summary>
        new TInput Input { get; set; }

        new TOutput Output { get; set; }
    }

    public interface ICreateObjectCommand<TInput, TOutput> : ICommand<TInput, TOutput> where TOutput : System.IFormattable
    {
    }

    public interface ICommandDispatcher
    {
    }

    public interface IEventState
    {
        string Name { get; }
    }
}
