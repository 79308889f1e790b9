// Stand-in for Lantevan.CustomBazinga.Pki.Template.Claims.KeyUsageClaim (the maker's PKI library,
// not available): the key usage a request asks for.
using System.Security.Cryptography.X509Certificates;
using Lantevan.CustomBazinga.Pki.Template.Claims.Design;

namespace Lantevan.CustomBazinga.Pki.Template.Claims
{
    /// <summary>
    /// Требование к использованию ключа.
    /// </summary>
    public sealed class KeyUsageClaim : CertificateTemplateClaim
    {
        public KeyUsageClaim(X509KeyUsageFlags value)
        {
            Value = value;
        }

        /// <summary>
        /// Использование ключа.
        /// </summary>
        public X509KeyUsageFlags Value { get; private set; }
    }
}
