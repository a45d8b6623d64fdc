/*
 * Carries one pending Windsor registration together with the service type, an optional
 * implementation type and an optional ready instance, which DependencyManager.Register<T> reads to
 * finish the registration; the explicit interface members expose the same values untyped and cast
 * back to T when set.
 */
using Castle.MicroKernel.Registration;
using System;

namespace Rhythm
{
    public class ComponentRegistrationDef<T> : IComponentRegistrationDef
        where T : class
    {
        internal ComponentRegistrationDef() { }

        public ComponentRegistrationDef(Type componentType, Type implType, T instance, ComponentRegistration<T> registration)
        {
            this.ComponentType = componentType;
            this.ImplType = implType;
            this.Instance = instance;
            this.Registration = registration;
        }

        #region IComponentRegistrationDef 成员
        public ComponentRegistration<T> Registration { get; set; }
        public Type ComponentType { get; set; }
        public Type ImplType { get; set; }
        public T Instance { get; set; }

        IRegistration IComponentRegistrationDef.Registration
        {
            get
            {
                return this.Registration;
            }
            set
            {
                // Throws InvalidCastException when the value is not a ComponentRegistration<T>.
                this.Registration = (ComponentRegistration<T>)value;
            }
        }

        object IComponentRegistrationDef.Instance
        {
            get
            {
                return this.Instance;
            }
            set
            {
                // Throws InvalidCastException when a non-null value is not a T.
                this.Instance = (T)value;
            }
        }
        #endregion
    }
}
