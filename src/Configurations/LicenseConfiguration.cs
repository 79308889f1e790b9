/*
 * Wraps the license configuration XML element and turns it into licensed website entries. GetSites
 * collects every website element found below any whitelist element, at any depth, and maps each
 * one to a LicensedWebsite holding its domain and bypass flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Configuration;

namespace Lantevan.Lss.Logic.Implementation.Configurations
{
	/// <summary>
	/// Конфигурация лицензирования.
	/// </summary>
	public sealed class LicenseConfiguration
	{
		private const string AllowBypassAttributeName = "allowBypass";
		/// <summary>
		/// A website element with no allowBypass attribute gets a bypass flag of true.
		/// </summary>
		private const bool DefaultAllowBypassAttributeValue = true;
		private const string DomainAttributeName = "domain";
		private const string WebsiteElementName = "website";
		private const string WhitelistElementName = "whitelist";
		private readonly XElement config;

		/// <summary>
		/// Создает экземпляр объекта <see cref="LicenseConfiguration" />.
		/// </summary>
		/// <param name="config">Корневой элемент конфигурации.</param>
		/// <exception cref="ArgumentNullException">Параметр не задан.</exception>
		public LicenseConfiguration(XElement config)
		{
			config.AssertNotNull("config");
			this.config = config;
		}

		/// <summary>
		/// Возвращает список ссылок.
		/// </summary>
		/// <returns>Список ссылок.</returns>
		public List<LicensedWebsite> GetSites()
		{
			// Descendants is used at both levels, so website elements nested at any depth below a
			// whitelist are found. Each element becomes its own entry, and repeated domains are
			// kept.
			return config.Descendants(WhitelistElementName).Descendants(WebsiteElementName).Select(x => GetWebsite(x)).ToList();
		}

		private static LicensedWebsite GetWebsite(XElement element)
		{
			string url = element.GetAttributeValue(DomainAttributeName);
			bool allowBypass = element.GetBoolAttributeOrDefault(AllowBypassAttributeName, DefaultAllowBypassAttributeValue);
			return new LicensedWebsite(url, allowBypass);
		}
	}
}
