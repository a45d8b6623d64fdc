/*
 * Wires the framework interceptor into a Windsor component registration. It registers an
 * Interceptor component for the abstract type and attaches it to the registration by name. Nothing
 * is registered when ProxyHelper.ProxyDisabled is set.
 */
using Castle.DynamicProxy;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Rhythm.ErrorHandling;
using Rhythm.Transaction;
using System;

namespace Rhythm.Hook
{
    internal class AopUtility
    {
        public static void AddDeaultInterceptor<TAbstract>(IWindsorContainer contanier, ComponentRegistration<TAbstract> registration,Type abstractType, Type implType, ITransactionFactory txFactory, IExceptionManager exController)
            where TAbstract : class
        {
            if (ProxyHelper.ProxyDisabled)
            {
                return;
            }
            var name = RegisterInterceptor(contanier,abstractType, implType, txFactory, exController);

            // 函数的拦截分两种情况
            // 1、类型已经静态组件 hook 优先，当拦截函数的时候，最先由类型对照的静态组件拦截处理
            // 2、静态组件不能满足的情况下，自动拦截组件， 不能应用于左任何静态组件的拦截
            registration.Interceptors(name);
        }

        private static string RegisterInterceptor(IWindsorContainer contanier,Type abstractType,Type implType, ITransactionFactory txFactory, IExceptionManager exController)
        {
            // Placeholder template that Interceptor.GetMethodString fills on each call, giving
            // text such as "OrderService.Save(id:5)".
            const string defaultMessageFormat = "${Class}.${Method}(${Parameters})";

            // The name comes from the abstract type's full name, so a second registration for the
            // same type collides with the first in the container.
            var interceptorId = "Interceptor/"+ abstractType.FullName;
            contanier.Register(Component.For<Interceptor>()
                .Named(interceptorId)
                .UsingFactoryMethod(
                    (kernel) => new Interceptor(abstractType,implType, txFactory, exController, defaultMessageFormat),
                    managedExternally: false

                    ));

            return interceptorId;
        }
    }
}
