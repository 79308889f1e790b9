/*
 * Builds a signed PKCS#10 certificate request. A request builder gets the signer's public key, the
 * template name and an X.500 subject name. It then gets a key-usage extension and an
 * enhanced-key-usage extension, taken from the template's claims. The builder encodes the unsigned
 * request, the signer signs those bytes, and the result is wrapped as a Pkcs10CertificateRequest.
 * The extensions have to be added before encoding, because only what the builder holds at that
 * moment ends up in the request.
 */
using System.Security.Cryptography.X509Certificates;

using Lantevan.CustomBazinga.Pki.CertificateRequests;
using Lantevan.CustomBazinga.Pki.Pkcs;
using Lantevan.CustomBazinga.Pki.Template;
using Lantevan.CustomBazinga.Pki.Template.Claims;
using Lantevan.CustomBazinga.Pki.X509;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CertificateCreation;

namespace Lantevan.Lss.Logic.Implementation.CertificateCreation
{
    /// <summary>
    /// Фабрика запросов в формате PKCS#10.
    /// </summary>
    public sealed class Pkcs10RequestFactory
    {
        /// <summary>
        /// Создает запрос в формате PKCS#10.
        /// </summary>
        /// <param name="signer">Параметры подписи.</param>
        /// <param name="template">Шаблон.</param>
        /// <param name="subjectName">Имя субъекта.</param>
        /// <returns>Запрос в формате PKCS#10.</returns>
        public Pkcs10CertificateRequest Create(SignerProvider signer, CertificateTemplate template, string subjectName)
        {
            // A null signer is reported under the parameter name "keyContainer", not "signer".
            signer.AssertNotNull("keyContainer");
            template.AssertNotNull("template");
            // Empty and whitespace subjects are rejected here. A non-empty but malformed
            // distinguished name fails later, when X500DistinguishedName parses it.
            subjectName.AssertNotNullOrWhiteSpace("subjectName");

            return CreatePkcs10RequestObject(signer, template, subjectName);
        }

        private static void AddEkuExtension(CertificateTemplate template, CertificationRequestBuilder requestBuilder)
        {
            var claim = template.GetClaim<EnhancedKeyUsageClaim>();
            // The false argument marks the EKU extension as non-critical.
            var ekuExtension = new X509EnhancedKeyUsageExtension(claim.Value, false);
            requestBuilder.Extensions.Add(ekuExtension);
        }

        private static void AddKeyUsageExtension(CertificateTemplate template, CertificationRequestBuilder requestBuilder)
        {
            var keyUsageClaim = template.GetClaim<KeyUsageClaim>();
            // The true argument marks key usage as critical, so a relying party that cannot
            // process it must reject the certificate.
            var keyUsageExtension = new X509KeyUsageExtension(keyUsageClaim.Value, true);
            requestBuilder.Extensions.Add(keyUsageExtension);
        }

        private Pkcs10CertificateRequest CreatePkcs10RequestObject(
            SignerProvider signer,
            CertificateTemplate template,
            string subjectName)
        {
            var requestBuilder = new CertificationRequestBuilder
                                 {
                                     PublicKey = signer.PublicKey,
                                     TemplateName = template.Name,
                                     SubjectName = new X500DistinguishedName(subjectName)
                                 };

            AddKeyUsageExtension(template, requestBuilder);
            AddEkuExtension(template, requestBuilder);
            // Encode captures the extensions added above. Anything added after this line would be
            // missing from the request.
            byte[] request = requestBuilder.Encode();

            // Only the unsigned encoding goes to the signer. The returned bytes are the complete
            // signed request.
            byte[] signedRequest = signer.SignAndEncode(request);
            return new Pkcs10CertificateRequest(signedRequest);
        }
    }
}
