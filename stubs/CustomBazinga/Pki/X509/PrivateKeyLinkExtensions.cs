// Stand-in for Lantevan.CustomBazinga.Pki.X509's private key link (the maker's PKI library, not
// available): instead of the CryptoAPI key provider property of a certificate, the link is
// checked against the container file and recorded in a file under the user's local application data.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Lantevan.CustomBazinga.Pki.Crypt;

namespace Lantevan.CustomBazinga.Pki.X509
{
    /// <summary>
    /// Привязка сертификата к закрытому ключу.
    /// </summary>
    public static class PrivateKeyLinkExtensions
    {
        /// <summary>
        /// Привязывает сертификат к контейнеру закрытого ключа.
        /// </summary>
        /// <param name="certificate">Сертификат.</param>
        /// <param name="cspParameters">Провайдер и контейнер закрытого ключа.</param>
        /// <exception cref="ArgumentNullException">Параметр не задан.</exception>
        /// <exception cref="CryptographicException">Провайдер или контейнер не найден, или в контейнере другой ключ.</exception>
        public static void SetPrivateKeyLink(this X509Certificate2 certificate, CspParameters cspParameters)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            if (cspParameters == null)
            {
                throw new ArgumentNullException("cspParameters");
            }

            LantevanProvider.Check(cspParameters.ProviderName, cspParameters.ProviderType);
            var containerKey = KeyContainerProvider.ReadPublicKey(cspParameters.KeyContainerName);
            if (!PublicKeys.AreSame(containerKey, PublicKeys.FromCertificate(certificate)))
            {
                throw new CryptographicException(string.Format(
                    "Открытый ключ сертификата не совпадает с ключом контейнера \"{0}\".", cspParameters.KeyContainerName));
            }

            var path = Path.Combine(LocalStorage.GetFolder("CertificateKeyLinks"), certificate.Thumbprint + ".link");
            LocalStorage.Write(path, LocalStorage.FromCspParameters(cspParameters).ToList(), true);
        }
    }
}
