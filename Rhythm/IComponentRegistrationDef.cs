using Castle.MicroKernel.Registration;
using System;

namespace Rhythm
{
    /// <summary>
    /// 组件的登记定义
    /// </summary>
    public interface IComponentRegistrationDef
    {
        /// <summary>
        /// Castle框架中的组件注册定义
        /// </summary>
        IRegistration Registration { get; set; }

        /// <summary>
        /// 组件类型
        /// </summary>
		Type ComponentType { get; set; }

        /// <summary>
        /// 组件的实际实现类型
        /// </summary>
		Type ImplType { get; set; }

        /// <summary>
        /// 组件的初始实例（当此值不为空时，优先于 <see cref="Registration"/> ）
        /// </summary>
        object Instance { get; set; }
    }

}
