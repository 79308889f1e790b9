/*
 * Wraps string.IsNullOrWhiteSpace, which is true for null, empty or whitespace-only strings.
 */
namespace Lantevan.Lss.Common.DotNet4Emulation
{
    /// <summary>
    /// Строковые функции.
    /// </summary>
    public static class StringUtils
    {
        public static bool IsNullOrWhiteSpace(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
