// Stand-in for Lantevan.CustomBazinga.Pki.Template.Claims.EnhancedKeyUsageClaim (the maker's PKI
// library, not available): the extended key usages a request asks for.
using System;
using System.Security.Cryptography;
using Lantevan.CustomBazinga.Pki.Template.Claims.Design;

namespace Lantevan.CustomBazinga.Pki.Template.Claims
{
    /// <summary>
    /// Требование к расширенному использованию ключа.
    /// </summary>
    public sealed class EnhancedKeyUsageClaim : CertificateTemplateClaim
    {
        /// <exception cref="ArgumentNullException">Параметр не задан.</exception>
        public EnhancedKeyUsageClaim(OidCollection value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            Value = value;
        }

        /// <summary>
        /// OID расширенного использования ключа.
        /// </summary>
        public OidCollection Value { get; private set; }
    }
}
