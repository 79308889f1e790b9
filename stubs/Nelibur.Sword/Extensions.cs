// Stand-in for Nelibur.Sword's extension methods (the library is not served): only those Lss calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Nelibur.Sword.DataStructures;

namespace Nelibur.Sword.Extensions
{
    public static class OptionExtensions
    {
        public static Option<T> ToOption<T>(this T value)
        {
            return new Option<T>(value);
        }
    }

    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }

        public static List<TResult> ConvertAll<T, TResult>(this IEnumerable<T> source, Func<T, TResult> converter)
        {
            return source.Select(converter).ToList();
        }
    }
}
