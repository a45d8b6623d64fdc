/*
 * Describes a dependency on a TComponent class through a component type and a name.
 */
using System;

namespace Rhythm
{
    /// <summary>
    /// 依赖体
    /// </summary>
    /// <typeparam name="TComponent">依赖的组件类型</typeparam>
    public interface IDepedency<TComponent> where TComponent:class
    {
        Type ComponentType { get; }
        string Name { get; }
    }
}
