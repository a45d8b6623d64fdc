/*
 * Dependency managers expose their settings. The generic form adds a type parameter.
 */
namespace Rhythm
{
    public interface IDependencyManager
    {
        DependencyManagerSetting Setting { get; }
    }

    public interface IDependencyManager<TConstriant> : IDependencyManager
    {
    }
}
