/*
 * Exposes application settings backed by Settings.Default. The default certificate is stored as a
 * thumbprint and looked up in the current user's personal store on each read, and setting it saves
 * the thumbprint at once. The other properties pass settings values through, and
 * ForbiddenExtensions splits a comma-separated value into a list.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.DotNet4Emulation;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Implementation;

namespace Lss.Logic.Implementation
{
    /// <summary>
    /// Представляет механизм для работы с настройками.
    /// </summary>
    public sealed class AppSettings : IAppSettings
    {
        private readonly ICertificateStore certificateStore;

        public AppSettings(ICertificateStore certificateStore)
        {
            this.certificateStore = certificateStore;
        }

        /// <summary>
        /// Сертификат отправителя, который используется по умолчанию.
        /// </summary>
        public X509Certificate2 DefaultCertificate
        {
            get
            {
                // Nothing is cached, so each read makes a new store lookup with the thumbprint
                // saved at that moment.
                string thumbprint = Settings.Default.DefaultCertificateThumbprint;
                return certificateStore.GetByThumbprint(thumbprint, StoreName.My,
                                                        StoreLocation.CurrentUser);
            }
            set
            {
                // A null certificate stores an empty thumbprint, and Save persists the change
                // immediately.
                Settings.Default.DefaultCertificateThumbprint = GetThumbrint(value);
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Имя криптопровайдера, который используется для работы по умолчанию.
        /// </summary>
        public string DefaultCryptoProviderName
        {
            get { return Settings.Default.DefaultCryptoProviderName; }
        }

        /// <summary>
        /// Запрещенные для распространения по почте расширения для файлов.
        /// </summary>
        public IList<string> ForbiddenExtensions
        {
            get
            {
                string forbiddenExtensions = Settings.Default.ForbiddenExtensions;
                // Null, empty or white-space text gives an empty list.
                if (StringUtils.IsNullOrWhiteSpace(forbiddenExtensions))
                {
                    return new List<string>();
                }

                // Parts are not trimmed: "exe, bat" gives "exe" and " bat" with its leading space,
                // and a trailing comma adds an empty entry. The list returned here is a string
                // array.
                return forbiddenExtensions.Split(',');
            }
        }

        /// <summary>
        /// Самоидентификатор хеш-алгоритма.
        /// </summary>
        public string HashAlgorithmOid
        {
            get { return Settings.Default.HashAlgorithmOid; }
        }

        private string GetThumbrint(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return string.Empty;
            }

            return certificate.Thumbprint;
        }
    }
}
