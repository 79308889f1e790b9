/*
 * Decides whether a website is allowed or banned for bypass. A site is allowed when its host
 * matches, by main domain through UriFilter, a licensed domain whose AllowBypass flag is set. It
 * is also allowed when it was added to the user's allowed list. The banned list is separate:
 * IsAllowed never looks at it, so a caller that needs both answers has to ask both. Licensed
 * domains stay empty until InitializeBypassDomains is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.CustomBazinga.Pki.CertificateRequests;
using Lantevan.CustomBazinga.Pki.Pkcs;
using Lantevan.CustomBazinga.Pki.Template;
using Lantevan.CustomBazinga.Pki.X509;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.CertificateCreation;
using Lantevan.Lss.Logic.Configuration;

using Nelibur.Sword.Extensions;

using NLog;

namespace Lantevan.Lss.Logic.Implementation.Authorization.ByPass
{
    public class WebsitesBypassBook : IWebsitesBypassBook
    {
        private readonly UriFilter uriFilter;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Contains on these lists uses Website's equality. Adding the same site twice stores it
        /// twice.
        /// </summary>
        private readonly List<Website> userAllowedSites = new List<Website>();
        private readonly List<Website> userBannedSites = new List<Website>();
        private List<string> licensedDomains = new List<string>();

        public WebsitesBypassBook(UriFilter uriFilter)
        {
            uriFilter.AssertNotNull("uriFilter");

            this.uriFilter = uriFilter;
        }

        public void AddToAllowed(Website website)
        {
            this.userAllowedSites.Add(website);
        }

        public void AddToBanned(Website website)
        {
            this.userBannedSites.Add(website);
        }

        public void InitializeBypassDomains(List<LicensedWebsite> sites)
        {
            sites.AssertNotNull("sites");
            
            // Only sites flagged AllowBypass add their Domain. The new list replaces any earlier
            // one.
            this.licensedDomains = sites
                .Where(x => x.AllowBypass)
                .ConvertAll(x => x.Domain);

            logger.Info("Инициализированы домены для Bypass: {0}.", string.Join(", ", licensedDomains.ToArray()));
        }

        public bool IsAllowed(Website website)
        {
            // A licensed match wins first, before the user's allowed list is checked.
            if (IsMatchLicensedHosts(website))
            {
                return true;
            }
            return this.userAllowedSites.Contains(website);
        }

        public bool IsBanned(Website website)
        {
            return this.userBannedSites.Contains(website);
        }

        private bool IsMatchLicensedHosts(Website website)
        {
            // Any returns false when no licensed domains are initialised, so the lookup falls
            // through to the user list.
            return this.licensedDomains.Any(x => this.uriFilter.IsMatchMainDomain(x, website.Host));       
        }        
    }
}
