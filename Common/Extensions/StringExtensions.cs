/*
 * Extension form of string.IsNullOrWhiteSpace, which can be called on a null reference, and a
 * guard built on it.
 */
using System;

namespace Lantevan.Lss.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <exception cref="ArgumentException">Строка не задана или пуста.</exception>
        public static void AssertNotNullOrWhiteSpace(this string value, string name)
        {
            if (value.IsNullOrWhiteSpace())
            {
                // The name goes in as the exception message, not as ParamName, so ParamName stays
                // null.
                throw new ArgumentException(name);
            }
        }
    }
}
