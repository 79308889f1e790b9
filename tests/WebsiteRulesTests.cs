using System.Collections.Generic;
using System.Xml.Linq;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.Configuration;
using Lantevan.Lss.Logic.Implementation;
using Lantevan.Lss.Logic.Implementation.Authorization.ByPass;
using Lantevan.Lss.Logic.Implementation.Configurations;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lss.Tests
{
    public class WebsiteRulesTests
    {
        [Theory]
        [InlineData("example.com", "http://example.com", true)]
        [InlineData("example.com", "https://mail.example.com:8443/page", true)]
        [InlineData("example.com", "a.b.example.com", true)]
        [InlineData("Example.com", "https://mail.example.com", true)]
        [InlineData("example.com", "MAIL.EXAMPLE.COM", true)]
        [InlineData("example.com", "badexample.com", false)]
        [InlineData("example.com", "example.com.evil.org", false)]
        [InlineData("example.com", "", false)]
        public void UriFilterMatchesTheDomainAndItsSubdomainsOnly(string domain, string uri, bool expected)
        {
            Assert.Equal(expected, new UriFilter().IsMatchMainDomain(domain, uri));
        }

        [Fact]
        public void BypassBookAllowsLicensedDomainsWithBypassAndTheUsersChoices()
        {
            var book = new WebsitesBypassBook(new UriFilter());
            book.InitializeBypassDomains(new List<LicensedWebsite>
            {
                new LicensedWebsite("bank.test", true),
                new LicensedWebsite("shop.test", false)
            });
            book.AddToAllowed(new Website("http://chosen.test"));
            book.AddToBanned(new Website("http://bad.test"));

            Assert.True(book.IsAllowed(new Website("https://online.bank.test")));
            Assert.False(book.IsAllowed(new Website("https://shop.test")));
            Assert.True(book.IsAllowed(new Website("http://CHOSEN.test:81")));
            Assert.False(book.IsAllowed(Website.Unknown));
            Assert.True(book.IsBanned(new Website("http://bad.test")));
            Assert.False(book.IsBanned(new Website("http://chosen.test")));
        }

        [Fact]
        public void LicenseConfigurationReadsSitesAndAllowsBypassByDefault()
        {
            var config = XElement.Parse(
                "<license><whitelist><website domain='a.test'/><group><website domain='b.test' allowBypass='false'/></group></whitelist>" +
                "<website domain='outside.test'/></license>");

            var sites = new LicenseConfiguration(config).GetSites();

            Assert.Equal(new[] { "a.test", "b.test" }, sites.ConvertAll(x => x.Domain));
            Assert.Equal(new[] { true, false }, sites.ConvertAll(x => x.AllowBypass));
        }
    }
}
