/*
 * Implements the DIContainer contract by forwarding each registration and resolution to a Unity
 * container passed in from outside. Type registrations map straight onto RegisterType. When fixed
 * constructor arguments are given, the registration adds an InjectionConstructor. Instance
 * registration and resolution likewise pass through, so a type must be registered before the
 * matching Resolve call.
 */
using System;
using System.Collections.Generic;
using Lantevan.Lss.Logic;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace Lss.Logic.Implementation
{
    /// <summary>
    /// Обертка над Unity контейнером, реализующая DIContainer контракт.
    /// </summary>
    public sealed class UnityDIContainer : DIContainer
    {
        private readonly IUnityContainer unityContainer;

        public UnityDIContainer(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        /// <summary>
        /// InjectionConstructor makes Unity pick the constructor whose parameters fit param1 and
        /// pass that value, instead of building the arguments itself.
        /// </summary>
        public override void Register<TC1>(Type interfaceType, Type implementationType, TC1 param1)
        {
            unityContainer.RegisterType(
                interfaceType,
                implementationType,
                new InjectionConstructor(param1));
        }

        public override void Register(Type registeredType)
        {
            unityContainer.RegisterType(registeredType);
        }

        public override void Register(Type interfaceType, Type implementationType)
        {
            unityContainer.RegisterType(interfaceType, implementationType);
        }

        /// <summary>
        /// A named registration is kept apart from the unnamed one for the same interface and is
        /// reached through Resolve with the same name.
        /// </summary>
        public override void Register(Type interfaceType, Type implementationType, string name)
        {
            unityContainer.RegisterType(interfaceType, implementationType, name);
        }

        /// <summary>
        /// Регистрация с тремя параметрами.
        /// </summary>
        /// <typeparam name="TC1">Тип первого параметра.</typeparam>
        /// <typeparam name="TC2">Тип второго параметра.</typeparam>
        /// <typeparam name="TC3">Тип третьего параметра.</typeparam>
        /// <param name="interfaceType">Тип регистрируемого интерфейса.</param>
        /// <param name="implementationType">Тип реализующий интерфейс.</param>
        /// <param name="param1">Первый параметр.</param>
        /// <param name="param2">Второй параметр.</param>
        /// <param name="param3">Третий параметр.</param>
        public void Register<TC1, TC2, TC3>(
            Type interfaceType,
            Type implementationType,
            TC1 param1,
            TC2 param2,
            TC3 param3)
        {
            // This overload is not an override of the DIContainer contract, so callers need a
            // UnityDIContainer reference to use it.
            unityContainer.RegisterType(interfaceType, implementationType,
                new InjectionConstructor(param1, param2, param3));
        }

        public override void RegisterInstance(Type registeredType, object instance, InstanceLifeTime lifetime)
        {
            // Only InstanceLifeTime.Singleton registers anything here.
            // ContainerControlledLifetimeManager makes the container return this same object on
            // every resolve.
            switch (lifetime)
            {
                case InstanceLifeTime.Singleton:
                    unityContainer.RegisterInstance(
                        registeredType,
                        instance,
                        new ContainerControlledLifetimeManager());
                    break;
            }
        }

        public override object Resolve(Type serviceType)
        {
            return unityContainer.Resolve(serviceType);
        }

        public override object Resolve(Type serviceType, string name)
        {
            return unityContainer.Resolve(serviceType, name);
        }

        public override IEnumerable<object> ResolveAll(Type serviceType)
        {
            return unityContainer.ResolveAll(serviceType);
        }
    }
}
