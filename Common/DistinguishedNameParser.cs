/*
 * Parses a distinguished name string into an ordered list of name/value pairs, with names
 * upper-cased, and answers lookups and formatting from that list. Every public method parses the
 * input again through Parse, which first splits it on commas or semicolons that are outside double
 * quotes and not escaped, then reads each piece as name=value. Bad input reaches the caller as
 * FormatException from any public method. The only state is a shared name regex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Lantevan.Lss.Common
{
    /// <summary>
    /// Анализатор различительных имен (например, "CN=Иванов, O=Организация").
    /// </summary>
    public class DistinguishedNameParser
    {
        private static readonly Regex AttributeNameRegex = new Regex(@"^([A-Za-z][A-Za-z0-9-]*|\d+(\.\d+)+)$");

        /// <exception cref="FormatException">Строка не является различительным именем.</exception>
        public void Validate(string distinguishedName)
        {
            // The parsed result is discarded; only the possible FormatException matters.
            Parse(distinguishedName);
        }

        public string GetCommonName(string distinguishedName)
        {
            return GetAttribute(distinguishedName, "CN");
        }

        /// <summary>
        /// Значение первого атрибута с указанным именем или null.
        /// </summary>
        public string GetAttribute(string distinguishedName, string attribute)
        {
            // Parse has already upper-cased the names, and this comparison also ignores case, so
            // "cn" finds "CN". Returns null when no pair matches, and the first pair when a name
            // repeats.
            return Parse(distinguishedName)
                .Where(x => string.Equals(x.Key, attribute, StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Value)
                .FirstOrDefault();
        }

        /// <summary>
        /// По одному атрибуту на строку.
        /// </summary>
        public string FormatForUI(string distinguishedName)
        {
            // Output shows the normalized pairs, for example "cn=A, o=B" becomes "CN=A" and "O=B"
            // on separate lines.
            return string.Join(Environment.NewLine, Parse(distinguishedName).Select(x => x.Key + "=" + x.Value));
        }

        private static List<KeyValuePair<string, string>> Parse(string distinguishedName)
        {
            // Rejects null, empty or whitespace-only input here, instead of letting it split into
            // one empty piece.
            if (string.IsNullOrWhiteSpace(distinguishedName))
            {
                throw new FormatException("Различительное имя не задано.");
            }

            return SplitUnquoted(distinguishedName).Select(ParseAttribute).ToList();
        }

        private static KeyValuePair<string, string> ParseAttribute(string part)
        {
            int index = part.IndexOf('=');
            // When there is no '=' (index -1) or '=' comes first (index 0), name stays empty. The
            // regex rejects an empty name, so empty pieces from ",," or a trailing comma also
            // throw.
            string name = index > 0 ? part.Substring(0, index).Trim() : string.Empty;
            if (!AttributeNameRegex.IsMatch(name))
            {
                throw new FormatException(string.Format("Некорректный атрибут различительного имени: \"{0}\".", part.Trim()));
            }

            // Takes everything after the first '=', so "CN=a=b" gives the value "a=b".
            string value = part.Substring(index + 1).Trim();
            // Strips exactly one pair of surrounding quotes, and only when both ends are quotes
            // and the value has at least two characters. A lone '"' is kept.
            if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                value = value.Substring(1, value.Length - 2);
            }
            // Every backslash is removed rather than unescaped pairwise, so "a\,b" becomes "a,b".
            return new KeyValuePair<string, string>(name.ToUpperInvariant(), value.Replace("\\", string.Empty));
        }

        private static IEnumerable<string> SplitUnquoted(string distinguishedName)
        {
            var current = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < distinguishedName.Length; i++)
            {
                char c = distinguishedName[i];
                // Copies a backslash together with the next character, so an escaped comma,
                // semicolon or quote neither splits the text nor toggles quoting. A backslash in
                // last position falls through and is appended as it is.
                if (c == '\\' && i + 1 < distinguishedName.Length)
                {
                    current.Append(c).Append(distinguishedName[++i]);
                    continue;
                }
                // The quote character is still appended to the piece, so ParseAttribute can strip
                // it later.
                if (c == '"')
                {
                    quoted = !quoted;
                }
                if (!quoted && (c == ',' || c == ';'))
                {
                    yield return current.ToString();
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            // The last piece is always yielded. A trailing separator therefore produces an empty
            // piece, which ParseAttribute rejects.
            yield return current.ToString();
        }
    }
}
