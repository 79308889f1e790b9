/*
 * Reads attributes through XAttribute's explicit conversions, which turn a missing attribute into
 * null.
 */
using System.Xml.Linq;

namespace Lantevan.Lss.Common.Extensions
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Значение атрибута или null, если атрибута нет.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string name)
        {
            return (string)element.Attribute(name);
        }

        public static bool GetBoolAttributeOrDefault(this XElement element, string name, bool defaultValue)
        {
            // The bool? conversion reads "true", "false", "1" or "0" and throws FormatException on
            // other text. Only a missing attribute gives defaultValue.
            return (bool?)element.Attribute(name) ?? defaultValue;
        }
    }
}
