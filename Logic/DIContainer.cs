/*
 * Declares the abstract dependency-injection container that the service resolves everything
 * through, and the lifetime choice for instances registered directly. Subclasses do the
 * registration and lookup; the only implemented member is the generic Resolve.
 */
using System;
using System.Collections.Generic;

namespace Lantevan.Lss.Logic
{
    /// <summary>
    /// Время жизни зарегистрированного экземпляра.
    /// </summary>
    public enum InstanceLifeTime
    {
        Transient,
        Singleton
    }

    /// <summary>
    /// Контейнер внедрения зависимостей.
    /// </summary>
    public abstract class DIContainer
    {
        public abstract void Register(Type registeredType);

        public abstract void Register(Type interfaceType, Type implementationType);

        public abstract void Register(Type interfaceType, Type implementationType, string name);

        public abstract void Register<TC1>(Type interfaceType, Type implementationType, TC1 param1);

        public abstract void RegisterInstance(Type registeredType, object instance, InstanceLifeTime lifetime);

        public abstract object Resolve(Type serviceType);

        public abstract object Resolve(Type serviceType, string name);

        public abstract IEnumerable<object> ResolveAll(Type serviceType);

        public T Resolve<T>()
        {
            // This cast works on the object returned by the Type-based Resolve. If the result is
            // not a T, it throws InvalidCastException. A null result stays null for a reference
            // type but throws NullReferenceException for a value type.
            return (T)Resolve(typeof(T));
        }
    }
}
