/*
 * Argument guards that throw standard exceptions carrying the parameter name, plus a flag test on
 * enums.
 */
using System;
using System.Collections;

namespace Lantevan.Lss.Common.Extensions
{
    /// <summary>
    /// Проверки аргументов.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <exception cref="ArgumentNullException">Значение равно null.</exception>
        public static void AssertNotNull(this object value, string name)
        {
            // A boxed value type is never null here. Only null references and nullables without a
            // value fail.
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <exception cref="ArgumentException">Коллекция равна null или пуста.</exception>
        public static void AssertNotEmpty(this ICollection value, string name)
        {
            // A null collection throws ArgumentNullException before the count is read. That type
            // derives from ArgumentException, so a caller catching ArgumentException sees both
            // failures.
            value.AssertNotNull(name);
            if (value.Count == 0)
            {
                throw new ArgumentException("Коллекция не должна быть пустой.", name);
            }
        }

        public static bool ContainsFlag(this Enum value, Enum flag)
        {
            // Enum.HasFlag throws ArgumentException when flag is a different enum type. A zero
            // flag always returns true.
            return value.HasFlag(flag);
        }
    }
}
