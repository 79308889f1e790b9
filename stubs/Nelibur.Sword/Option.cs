// Stand-in for Nelibur.Sword's Option<T> (the library is not served): only the members Lss calls.
using System;

namespace Nelibur.Sword.DataStructures
{
    /// <summary>
    /// Значение, которое может отсутствовать.
    /// </summary>
    public sealed class Option<T>
    {
        private Option(T value, bool hasValue)
        {
            Value = value;
            HasValue = hasValue;
        }

        public Option(T value) : this(value, value != null)
        {
        }

        public static Option<T> Empty
        {
            get { return new Option<T>(default(T), false); }
        }

        public bool HasValue { get; private set; }

        /// <summary>
        /// default(T) для пустого значения.
        /// </summary>
        public T Value { get; private set; }

        public Option<T> Do(Action<T> action)
        {
            if (HasValue)
            {
                action(Value);
            }
            return this;
        }

        public Option<TResult> Map<TResult>(Func<T, TResult> func)
        {
            return HasValue ? new Option<TResult>(func(Value)) : Option<TResult>.Empty;
        }

        public Option<T> MapOnEmpty(Func<T> func)
        {
            return HasValue ? this : new Option<T>(func());
        }

        public Option<T> ThrowOnEmpty(Func<Exception> exceptionFactory)
        {
            if (!HasValue)
            {
                throw exceptionFactory();
            }
            return this;
        }
    }
}
