/*
 * Sends a value to a handler chosen by its exact runtime type. For creates an empty FuncVisitor.
 * Register stores each handler under its type, wrapped in a cast. Visit looks the handler up by
 * value.GetType(). Handlers must therefore be registered before any Visit, and one visitor
 * instance holds all of them.
 */
using System;
using System.Collections.Generic;

namespace Lantevan.Lss.Common.Patterns.Visitors
{
    /// <summary>
    /// Посетитель, выбирающий обработчик по типу объекта во время выполнения.
    /// </summary>
    public interface IFuncVisitor<TBase, TResult>
    {
        bool HasRegistrationFor(TBase value);

        void Register<T>(Func<T, TResult> handler) where T : TBase;

        TResult Visit(TBase value);
    }

    public static class VisitorFactory
    {
        public static IFuncVisitor<TBase, TResult> For<TBase, TResult>()
        {
            return new FuncVisitor<TBase, TResult>();
        }

        private sealed class FuncVisitor<TBase, TResult> : IFuncVisitor<TBase, TResult>
        {
            private readonly Dictionary<Type, Func<TBase, TResult>> handlers = new Dictionary<Type, Func<TBase, TResult>>();

            public bool HasRegistrationFor(TBase value)
            {
                // The lookup uses the exact runtime type, so a handler registered for a base class
                // or an interface does not match a derived instance. A null value throws
                // NullReferenceException.
                return handlers.ContainsKey(value.GetType());
            }

            public void Register<T>(Func<T, TResult> handler) where T : TBase
            {
                // Registering the same type again replaces the earlier handler. The cast cannot
                // fail, because Visit only picks this entry when the value's runtime type equals
                // T.
                handlers[typeof(T)] = x => handler((T)x);
            }

            public TResult Visit(TBase value)
            {
                Func<TBase, TResult> handler;
                // Uses the same exact-type rule as HasRegistrationFor. Calling that first lets a
                // caller avoid the exception below.
                if (!handlers.TryGetValue(value.GetType(), out handler))
                {
                    throw new InvalidOperationException(string.Format("Не зарегистрирован обработчик для типа \"{0}\".", value.GetType().Name));
                }
                return handler(value);
            }
        }
    }
}
