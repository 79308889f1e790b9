/*
 * Builds the certificate template used when composing a certificate request. Create checks its
 * input, then CreateTemplateClaims assembles three claims in a fixed order: CSP selection, key
 * usage and extended key usage. CreateTemplate then wraps them with the fixed template name and
 * display name. Only the CSP claim and the extended key usage claim depend on the parameters; the
 * key usage flags are the same for every request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Lantevan.CustomBazinga.Pki;
using Lantevan.CustomBazinga.Pki.Template;
using Lantevan.CustomBazinga.Pki.Template.Claims;
using Lantevan.CustomBazinga.Pki.Template.Claims.Design;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CryptoProviders;

namespace Lantevan.Lss.Logic.Implementation.CertificateCreation
{
    /// <summary>
    ///     Формирует объект шаблона сертификата для составления запроса.
    /// </summary>
    public sealed class CertificateTemplateFactory
    {
        private const string TemplateDisplayName = "Lss certificate template";
        private const string TemplateName = "Lss";

        /// <summary>
        ///     Формирует шаблон на основе переданных параметров.
        /// </summary>
        /// <exception cref="ArgumentNullException">Входные параметры равны NULL.</exception>
        public CertificateTemplate Create(CertificateRequestParameters parameters)
        {
            // Both checks run before any claim is built, so a null provider fails here rather than
            // inside CreateCspSelectionClaim.
            parameters.AssertNotNull("parameters");
            parameters.CryptoProvider.AssertNotNull("parameters.CryptoProvider");

            var claims = CreateTemplateClaims(parameters);
            return CreateTemplate(claims);
        }

        private static CspSelectionClaim CreateCspSelectionClaim(ICryptoProvider cryptoProvider)
        {
            // The key is requested as a non-exportable exchange key of the provider's own type,
            // and the hash algorithm is derived from what the provider reports as supported.
            var cspSelectionClaim = new CspSelectionClaim
            {
                UseNonExportableKey = true,
                CspType = cryptoProvider.Type,
                KeyNumber = KeyNumber.Exchange,
                HashAlgorithm = GetDefaultHashAlgorithm(cryptoProvider),
            };

            return cspSelectionClaim;
        }

        private static EnhancedKeyUsageClaim CreateEnhancedKeyUsageClaim(CertificateRequestParameters parameters)
        {
            var oids = new OidCollection();
            // Each usage string becomes an Oid in input order; an empty list yields a claim with
            // an empty collection.
            parameters.ExtеndedKeyUsages.Select(x => new Oid(x)).ToList().ForEach(x => oids.Add(x));

            var claim = new EnhancedKeyUsageClaim(oids);
            return claim;
        }

        private static KeyUsageClaim CreateKeyUsageClaim()
        {
            var claim = new KeyUsageClaim(X509KeyUsageFlags.KeyAgreement | X509KeyUsageFlags.DataEncipherment |
                                          X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.NonRepudiation |
                                          X509KeyUsageFlags.DigitalSignature);
            return claim;
        }

        private static CertificateTemplate CreateTemplate(List<CertificateTemplateClaim> claims)
        {
            return new CertificateTemplate(TemplateName, TemplateDisplayName, claims);
        }

        private static List<CertificateTemplateClaim> CreateTemplateClaims(CertificateRequestParameters parameters)
        {
            var claims = new List<CertificateTemplateClaim>();
            ICryptoProvider cryptoProvider = parameters.CryptoProvider;
            claims.Add(CreateCspSelectionClaim(cryptoProvider));
            claims.Add(CreateKeyUsageClaim());
            claims.Add(CreateEnhancedKeyUsageClaim(parameters));

            return claims;
        }

        private static int GetDefaultHashAlgorithm(ICryptoProvider cryptoProvider)
        {
            // Only the first public-key algorithm the provider reports is used, and First throws
            // InvalidOperationException if it reports none. That algorithm's OID is mapped to its
            // default hash OID, which is then mapped to the numeric algorithm identifier the CSP
            // claim expects.
            string hashOid = OidInfoEnumerator.GetSupportedPubKeyAlgorithms(cryptoProvider.CspParameters).First();
            Oid defaultHashOid = OidInfoFinder.GetDefaultHashOid(hashOid);

            return OidInfoFinder.GetHashAlgidByOid(defaultHashOid.Value);
        }
    }
}
