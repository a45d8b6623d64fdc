/*
 * Builds one Depedency for a component type, with an optional name that must be set before the
 * first Build.
 */
using System;

namespace Rhythm
{
    /// <summary>
    /// depedency builder
    /// </summary>
    /// <typeparam name="TComponent"></typeparam>
    public class DepedencyBuilder<TComponent> : IObjectBuilder<IDepedency<TComponent>>
        where TComponent : class
    {
        private string name = null;
        private Depedency<TComponent> dp = null;

        /// <summary>
        /// Nameds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public DepedencyBuilder<TComponent> Named(string name)
        {
            // Build caches and hands out a single Depedency, so renaming afterwards would not
            // reach it and is refused.
            if (this.dp != null)
            {
                throw new InvalidOperationException("dp Depedency has already builded, can not modify.");
            }

            this.name = name;
            return this;
        }


        /// <summary>
        /// Builds this instance.
        /// </summary>
        /// <returns></returns>
        public IDepedency<TComponent> Build()
        {
            // The first Build creates and caches the Depedency, and later calls return that same
            // instance. A null name leaves Name unset.
            if (this.dp == null)
            {
                this.dp = new Depedency<TComponent>();
                if (this.name != null)
                {
                    this.dp.Name = name;
                }
            }


            return this.dp;
        }
    }
}
