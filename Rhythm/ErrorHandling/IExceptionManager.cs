using Castle.DynamicProxy;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// Runs a call and maps any exception it throws through the registered handlers.
    /// </summary>
    public interface IExceptionManager
    {
        object Invoke(object target, System.Delegate func, params object[] args);

        void Invoke(IInvocation invocation);
    }
}
