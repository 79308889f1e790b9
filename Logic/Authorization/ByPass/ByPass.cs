/*
 * Identifies the requesting web site by its host. Declares the contracts that decide whether
 * requests are served at all and which sites may skip confirmation windows. Website equality
 * compares only Host and ignores case, and GetHashCode follows the same rule, so Website can key
 * dictionaries and sets.
 */
using System;
using System.Collections.Generic;
using Lantevan.Lss.Logic.Configuration;

namespace Lantevan.Lss.Logic.Authorization.ByPass
{
    /// <summary>
    /// Веб-сайт, приславший запрос.
    /// </summary>
    public sealed class Website
    {
        /// <summary>
        /// Has an empty host, so it equals any Website built from an empty origin.
        /// </summary>
        public static readonly Website Unknown = new Website(string.Empty);

        /// <param name="origin">Адрес из заголовка Origin.</param>
        public Website(string origin)
        {
            Uri uri;
            // An absolute URL is reduced to its host, dropping scheme, port and path. Anything
            // else is kept verbatim as the host. A null origin leaves Host null, which Equals and
            // GetHashCode still handle.
            Host = Uri.TryCreate(origin, UriKind.Absolute, out uri) ? uri.Host : origin;
        }

        public string Host { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Website;
            return other != null && string.Equals(Host, other.Host, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Host ?? string.Empty);
        }

        public override string ToString()
        {
            return Host;
        }
    }

    public interface IWebsiteProvider
    {
        Website GetCurrentWebsite();
    }

    /// <summary>
    /// Решает, обслуживать ли запросы.
    /// </summary>
    public interface IWebsiteFilter
    {
        void InitializeWhiteListDomains(List<LicensedWebsite> sites);

        bool IsProcessingAllowed();
    }

    /// <summary>
    /// Сайты, которым разрешено или запрещено работать без окон подтверждения.
    /// </summary>
    public interface IWebsitesBypassBook
    {
        void AddToAllowed(Website website);

        void AddToBanned(Website website);

        void InitializeBypassDomains(List<LicensedWebsite> sites);

        bool IsAllowed(Website website);

        bool IsBanned(Website website);
    }
}
