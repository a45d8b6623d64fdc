using System.Diagnostics;

namespace Rhythm
{
    /// <summary>
    /// depedency
    /// </summary>
    /// <typeparam name="TComponent"></typeparam>
    [DebuggerDisplay("ComponentType = {ComponentType.FullName}, Name = {Name}")]
    public class Depedency<TComponent> : IDepedency<TComponent>
        where TComponent : class
    {
        /// <summary>
        /// Gets the type of the component.
        /// </summary>
        /// <value>The type of the component.</value>
        public System.Type ComponentType
        {
            // Fixed for each closed generic type and cannot be set; only Name varies between
            // instances.
            get { return TypeTable<TComponent>.Type; }
        }

        /// <summary>
        /// Stays null unless a name is given.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

    }
}
