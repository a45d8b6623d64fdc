using System;
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Context;
using Castle.MicroKernel.Lifestyle;
using Castle.MicroKernel.Registration;

namespace Rhythm
{
    /// <summary>
    /// create a builder to help build IRegistration
    /// </summary>
    /// <typeparam name="TComponent"></typeparam>
    public class RegistrationBuilder<TComponent> : IObjectBuilder<ComponentRegistration<TComponent>>
        where TComponent : class
    {
        /// <summary>
        /// A single registration is created per builder. Every method changes it in place and
        /// returns this builder for chaining.
        /// </summary>
        private ComponentRegistration<TComponent> reg;

        public RegistrationBuilder()
        {
            // TComponent is the service type; the implementation defaults to it unless
            // ImplementedBy or a factory is set.
            reg = Component.For<TComponent>();
        }
        /// <summary>
        /// sets registered component service name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> Named(string name)
        {
            // Windsor's fluent methods change reg in place, so their return value is not kept.
            reg.Named(name);
            return this;
        }
        /// <summary>
        /// indicates that the registered component provides services for other TComponent types.
        /// </summary>
        /// <typeparam name="TForward"></typeparam>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> Forward<TForward>()
        {
            reg.Forward<TForward>();
            return this;
        }

        /// <summary>
        /// sets the components implementation.
        /// </summary>
        /// <typeparam name="TImpl"></typeparam>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> ImplementedBy<TImpl>() where TImpl : TComponent
        {
            // The constraint TImpl : TComponent makes a mismatched implementation a compile-time
            // error.
            reg.ImplementedBy<TImpl>();
            return this;
        }

        /// <summary>
        /// indicates that the component will use a pre-existing instance. This implies a singleton life style.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> Instance(TComponent instance)
        {
            // Windsor treats a supplied instance as a singleton.
            reg.Instance(instance);
            return this;
        }

        /// <summary>
        /// indicates that the component will be created by a factory. e.g note: factory need resisted separately.
        /// you should not use this
        /// </summary>
        /// <typeparam name="TFactory"></typeparam>
        /// <typeparam name="TComponentImpl"></typeparam>
        /// <param name="factory"></param>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> UsingFactory<TFactory, TComponentImpl>(Func<TFactory, TComponentImpl> factory) where TComponentImpl : TComponent
        {
            reg.UsingFactory<TFactory, TComponentImpl>(factory);
            return this;
        }


        /// <summary>
        /// Delegate based version of custom component activation.
        /// </summary>
        /// <typeparam name="TImpl"></typeparam>
        /// <param name="factoryMethod"></param>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> UsingFactoryMethod<TImpl>(Func<IKernel, CreationContext, TImpl> factoryMethod) where TImpl : TComponent
        {
            // The delegate gets the kernel and the creation context of the current resolve.
            reg.UsingFactoryMethod(factoryMethod);
            return this;
        }

        /// <summary>
        /// Delegate based version of custom component activation.
        /// </summary>
        /// <typeparam name="TImpl"></typeparam>
        /// <param name="managedExternally"></param>
        /// <param name="factoryMethod"></param>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> UsingFactoryMethod<TImpl>(Func<IKernel, ComponentModel, CreationContext, TImpl> factoryMethod, bool managedExternally = false) where TImpl : TComponent
        {
            // With managedExternally true, Windsor does not take ownership of the created instance
            // or apply lifecycle handling to it.
            reg.UsingFactoryMethod(factoryMethod, managedExternally);
            return this;
        }


        /// <summary>
        ///  Delegate based version of custom component activation.
        /// </summary>
        /// <typeparam name="TImpl"></typeparam>
        /// <param name="factoryMethod"></param>
        /// <param name="managedExternally"></param>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> UsingFactoryMethod<TImpl>(Func<IKernel, TImpl> factoryMethod, bool managedExternally = false) where TImpl : TComponent
        {
            reg.UsingFactoryMethod(factoryMethod, managedExternally);
            return this;
        }

        /// <summary>
        /// Delegate based version of custom component activation.
        /// </summary>
        /// <typeparam name="TImpl"></typeparam>
        /// <param name="managedExternally"></param>
        /// <param name="factoryMethod"></param>
        /// <returns></returns>
        public RegistrationBuilder<TComponent> UsingFactoryMethod<TImpl>(Func<TImpl> factoryMethod, bool managedExternally = false) where TImpl : TComponent
        {
            reg.UsingFactoryMethod(factoryMethod, managedExternally);
            return this;
        }

        /// <summary>
        /// Registers nothing by itself; the caller passes the result to a container. It returns the
        /// same object each time, so builder calls made after Build still change it.
        /// </summary>
        public ComponentRegistration<TComponent> Build()
        {
            return reg;
        }
    }
}
