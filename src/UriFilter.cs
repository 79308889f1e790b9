/*
 * Tests whether the host of a URI fits a host template in which "*" stands for any run of
 * characters. IsMatch turns the template into an anchored regular expression and compares it with
 * the host taken from the URI. IsMatchMainDomain tries a domain both as given and as a "*."
 * subdomain template. Blank input on either side gives false.
 */
using System;
using System.Text.RegularExpressions;
using Lantevan.Lss.Common.Extensions;

namespace Lantevan.Lss.Logic.Implementation
{
    /// <summary>
    /// Класс предназначен для фильтрации Uri.
    /// </summary>
    public sealed class UriFilter
    {
        private const string AnyCharactersRegex = ".*";
        private const string BeginAndEndOfLineRegexTemplate = "^{0}$";
        private const string TemplatePlaceholder = "*";

        public bool IsMatch(string hostTemplate, string uri)
        {
            if (hostTemplate.IsNullOrWhiteSpace() || uri.IsNullOrWhiteSpace())
            {
                return false;
            }
            var pattern = GetRegexPattern(hostTemplate);
            var hostToTest = GetHost(uri);
            // Host names ignore letter case: the template "*.example.com" matches "A.EXAMPLE.COM".
            return Regex.IsMatch(hostToTest, pattern, RegexOptions.IgnoreCase);
        }

        public bool IsMatchMainDomain(string domain, string uri)
        {
            if (domain.IsNullOrWhiteSpace() || uri.IsNullOrWhiteSpace())
            {
                return false;
            }
            return IsMatch(domain, uri) || IsMatch(GetSubDomainsTemplate(domain), uri);
        }

        private static string GetSubDomainsTemplate(string domain)
        {
            return string.Format("{0}.{1}", TemplatePlaceholder, domain);
        }

        private string GetHost(string testUri)
        {
            Uri urlToTest;
            var isUriCorrect = Uri.TryCreate(testUri, UriKind.Absolute, out urlToTest);
            // A string that is not an absolute URI is compared as given, so a bare host name also
            // works.
            return isUriCorrect ? urlToTest.Host : testUri;
        }

        private string GetRegexPattern(string hostTemplate)
        {
            var escapedHostTemplate = Regex.Escape(hostTemplate);
            var escapedPlaceholder = Regex.Escape(TemplatePlaceholder);
            // Escaping first keeps dots literal. For "*.example.com" the escaped text is
            // \*\.example\.com, which becomes ^.*\.example\.com$.
            var patternTemplate = escapedHostTemplate.Replace(escapedPlaceholder, AnyCharactersRegex);
            return string.Format(BeginAndEndOfLineRegexTemplate, patternTemplate);
        }
    }
}
