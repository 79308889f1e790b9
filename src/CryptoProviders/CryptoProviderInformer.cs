/*
 * Looks up cryptographic providers installed on the system and picks one by name. GetAll
 * enumerates providers afresh on each call and wraps each in CryptoProviderImpl. GetByName
 * searches that list ignoring case, so every lookup re-enumerates. GetFirstKnownGostProvider
 * prefers the provider named in the application settings and falls back to a fixed provider name.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.CustomBazinga.Pki.Crypt;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CryptoProviders;
using Nelibur.Sword.DataStructures;
using Nelibur.Sword.Extensions;

namespace Lantevan.Lss.Logic.Implementation.CryptoProviders
{
    /// <summary>
    ///     Получает провайдеров напрямую от системы.
    /// </summary>
    public sealed class CryptoProviderInformer : ICryptoProviderInformer
    {
        private const string CryptoProProviderName = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";

        private readonly IAppSettings appSettings;

        /// <summary>
        ///     Конструктор.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Входной параметр равен NULL.</exception>
        public CryptoProviderInformer(IAppSettings appSettings)
        {
            appSettings.AssertNotNull("appSettings");

            this.appSettings = appSettings;
        }

        /// <summary>
        ///     Возвращает список провайдеров.
        /// </summary>
        public IList<ICryptoProvider> GetAll()
        {
            // CryptoProviderImpl's constructor throws ArgumentException for a blank provider name,
            // so one such entry makes the whole call fail.
            return CryptoProvider.Enum().Select(x => new CryptoProviderImpl(x)).Cast<ICryptoProvider>().ToList();
        }

        /// <summary>
        ///     Возвращает провайдер по умолчанию.
        /// </summary>
        public Option<ICryptoProvider> GetDefaultCryptoProvider()
        {
            return GetByName(appSettings.DefaultCryptoProviderName);
        }

        /// <summary>
        ///     Возвращает первый известный провайдер на ГОСТ.
        /// </summary>
        public Option<ICryptoProvider> GetFirstKnownGostProvider()
        {
            // Both lookups run here, before either is tested, so the fallback is enumerated even
            // when the default is found; list order sets the priority.
            var cryptoProviders = new List<Option<ICryptoProvider>>
            {
                GetDefaultCryptoProvider(),
                GetCryptoProProvider()
            };

            // The null-coalescing covers the case where no option has a value and FirstOrDefault
            // returns null.
            return cryptoProviders.FirstOrDefault(x => x.HasValue) ?? Option<ICryptoProvider>.Empty;
        }

        private Option<ICryptoProvider> GetByName(string providerName)
        {
            // Ordinal, case-insensitive match on the provider name; when several providers share a
            // name, the first one enumerated wins.
            return GetAll().FirstOrDefault(x => string.Equals(x.Name, providerName, 
                System.StringComparison.OrdinalIgnoreCase)).ToOption();
        }

        private Option<ICryptoProvider> GetCryptoProProvider()
        {
            return GetByName(CryptoProProviderName);
        }
    }
}
