/*
 * Creates a PKCS#10 certificate request and returns it base64 encoded. Create validates the
 * parameters, builds a certificate template from them and creates a key container named by
 * ContainerNameForCsp with the optional pin. It then signs the request through a signer over that
 * container and saves the request with the signer in the current user's request store, so that the
 * issued certificate can later be linked to the key. The constructor checks all four collaborators
 * for null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using Lantevan.CustomBazinga.Pki.CertificateRequests;
using Lantevan.CustomBazinga.Pki.Template;
using Lantevan.CustomBazinga.Pki.X509;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CertificateCreation;

namespace Lantevan.Lss.Logic.Implementation.CertificateCreation
{
    public sealed class UserCertificateRequestCreator
    {
        private readonly ICertificateRequestStore certificateRequestStore;
        private readonly CertificateTemplateFactory certificateTemplateFactory;
        private readonly KeyContainerFactory keyContainerFactory;
        private readonly Pkcs10RequestFactory pkcs10RequestFactory;

        public UserCertificateRequestCreator(CertificateTemplateFactory certificateTemplateFactory,
                                             Pkcs10RequestFactory pkcs10RequestFactory,
                                             KeyContainerFactory keyContainerFactory,
                                             ICertificateRequestStore certificateRequestStore)
        {
            certificateTemplateFactory.AssertNotNull("certificateTemplateFactory");
            pkcs10RequestFactory.AssertNotNull("pkcs10RequestFactory");
            keyContainerFactory.AssertNotNull("keyContainerFactory");
            certificateRequestStore.AssertNotNull("certificateRequestStore");

            this.certificateTemplateFactory = certificateTemplateFactory;
            this.pkcs10RequestFactory = pkcs10RequestFactory;
            this.keyContainerFactory = keyContainerFactory;
            this.certificateRequestStore = certificateRequestStore;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            Justification = "Значение проверяется с помощью Validate().")]
        public string Create(CertificateRequestParameters parameters)
        {
            Validate(parameters);
            return CreateRequest(parameters);
        }

        /// <summary>
        /// The hash algorithm comes from the template's CSP selection claim, the same claim that
        /// gave the key container its CSP parameters and key size.
        /// </summary>
        private static SignerProvider CreateSignerProvider(KeyContainer keyContainer, CertificateTemplate template)
        {
            var cspSelectionClaim = template.GetClaim<Lantevan.CustomBazinga.Pki.Template.Claims.CspSelectionClaim>();
            return new SignerProvider(keyContainer, cspSelectionClaim.HashAlgorithm);
        }

        /// <summary>
        /// Fails on null parameters, a null extended key usages list or crypto provider, and a
        /// subject or container name that is null, empty or white space. The pin is not checked and
        /// may be null.
        /// </summary>
        private static void Validate(CertificateRequestParameters parameters)
        {
            parameters.AssertNotNull("parameters");
            parameters.ExtеndedKeyUsages.AssertNotNull("parameters.ExtеndedKeyUsages");
            parameters.CryptoProvider.AssertNotNull("parameters.CryptoProvider");
            parameters.Subject.AssertNotNullOrWhiteSpace("parameters.Subject");
            parameters.ContainerNameForCsp.AssertNotNullOrWhiteSpace("parameters.ContainerNameForCsp");
        }

        private Pkcs10CertificateRequest CreateAndRememberRequest(CertificateRequestParameters parameters,
                                                                  KeyContainer keyContainer,
                                                                  CertificateTemplate template)
        {
            // The signer is disposed when this block ends, so the request must be both created and
            // saved inside it; only the request outlives the signer.
            using (SignerProvider signer = CreateSignerProvider(keyContainer, template))
            {
                var request = pkcs10RequestFactory.Create(signer, template, parameters.Subject);
                // Saving happens before the request is returned, so if it throws, no request
                // string reaches the caller.
                certificateRequestStore.Save(request, signer, StoreLocation.CurrentUser);
                return request;
            }
        }

        private string CreateRequest(CertificateRequestParameters parameters)
        {
            CertificateTemplate template = certificateTemplateFactory.Create(parameters);
            KeyContainer keyContainer = keyContainerFactory.Create(template, parameters.ContainerNameForCsp,
                                                                   parameters.Pin);
            Pkcs10CertificateRequest request = CreateAndRememberRequest(parameters, keyContainer, template);
            // Returns the raw request bytes in base64; for example, three bytes encode to four
            // characters.
            return Convert.ToBase64String(request.RawData);
        }
    }
}
