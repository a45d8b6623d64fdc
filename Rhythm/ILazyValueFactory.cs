namespace Rhythm
{
    /// <summary>
    /// Creates the lazy value of one service for a context.
    /// </summary>
    public interface ILazyValueFactory
    {
        bool TryGetOrCreate(IContext context, out ILazyValue value);

        ILazyValue Create(IContext context);
    }

    public interface ILazyValueFactory<T> : ILazyValueFactory
    {
        bool TryGetOrCreate(IContext context, out ILazyValue<T> value);

        ILazyValue<T> Create(IContext context);
    }
}
