// Stand-in for Lantevan.CustomBazinga.Xml.XmlAlgorithmFinder (the maker's PKI library, not
// available): XML signature algorithm URIs for a certificate's key.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantevan.CustomBazinga.Xml
{
    /// <summary>
    /// Подбирает алгоритмы подписи Xml по ключу сертификата.
    /// </summary>
    public static class XmlAlgorithmFinder
    {
        private const string RsaKeyOid = "1.2.840.113549.1.1.1";
        private const string Gost2001KeyOid = "1.2.643.2.2.19";

        private const string RsaSha256SignatureUrl = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        private const string Sha256DigestUrl = "http://www.w3.org/2001/04/xmlenc#sha256";
        private const string Gost2001SignatureUrl = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411";
        private const string Gost3411DigestUrl = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411";

        /// <summary>
        /// URI алгоритма хэширования для ссылок.
        /// </summary>
        /// <exception cref="ArgumentNullException">Сертификат не задан.</exception>
        /// <exception cref="NotSupportedException">Алгоритм ключа не поддерживается.</exception>
        public static string GetDigestAlgorithm(X509Certificate2 certificate)
        {
            return IsGost(certificate) ? Gost3411DigestUrl : Sha256DigestUrl;
        }

        /// <summary>
        /// URI алгоритма подписи.
        /// </summary>
        /// <exception cref="ArgumentNullException">Сертификат не задан.</exception>
        /// <exception cref="NotSupportedException">Алгоритм ключа не поддерживается.</exception>
        public static string GetSignatureAlgorithm(X509Certificate2 certificate)
        {
            return IsGost(certificate) ? Gost2001SignatureUrl : RsaSha256SignatureUrl;
        }

        private static bool IsGost(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            var keyAlgorithm = certificate.GetKeyAlgorithm();
            if (keyAlgorithm == Gost2001KeyOid)
            {
                return true;
            }
            if (keyAlgorithm == RsaKeyOid)
            {
                return false;
            }
            throw new NotSupportedException(string.Format("Алгоритм ключа {0} не поддерживается для подписи Xml.", keyAlgorithm));
        }
    }
}
