/*
 * Keeps the list of licensed domains allowed for processing. The list is replaced as a whole from
 * licensed-site records, and each replacement is logged. The constructor requires a website
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.CustomBazinga.Pki.CertificateRequests;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.Configuration;

using NLog;

namespace Lantevan.Lss.Logic.Implementation.Authorization.ByPass
{
    public sealed class WebsiteFilter : IWebsiteFilter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly DateTime expirationDate;
        private readonly UriFilter uriFilter;
        private readonly IWebsiteProvider websiteProvider;

        /// <summary>
        /// Starts as an empty list, so the filter holds no domains, rather than null, until
        /// InitializeWhiteListDomains runs.
        /// </summary>
        private List<string> whiteListDomains = new List<string>();

        public WebsiteFilter(IWebsiteProvider websiteProvider, UriFilter uriFilter, DateTime expirationDate)
        {
            // Only the provider is checked for null. The URI filter and the date are stored as
            // given.
            websiteProvider.AssertNotNull("websiteProvider");

            this.websiteProvider = websiteProvider;
            this.uriFilter = uriFilter;
            this.expirationDate = expirationDate;
        }

        public void InitializeWhiteListDomains(List<LicensedWebsite> sites)
        {
            sites.AssertNotNull("sites");
            // ConvertAll builds a new list, so a second call throws away the earlier domains.
            // Duplicate domains are kept.
            whiteListDomains = sites.ConvertAll(x => x.Domain);
            // With no sites, the joined string is empty and the message lists nothing.
            Logger.Info("Инициализированы разрешенные домены: {0}.", string.Join(", ", whiteListDomains.ToArray()));
        }

        public bool IsProcessingAllowed()
        {
            return true;
        }
    }
}
