/*
 * Keeps the link between a certificate request and its private key, so that an issued certificate
 * can later be joined to that key. Each method builds a new PrivateKeyLinkStore for the given
 * store location. Save records a request with its signer, RestorePrivateKeyLink finds the CSP
 * parameters for a certificate and attaches them, and RemoveRequest deletes the record.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using Lantevan.CustomBazinga.Pki.CertificateRequests;
using Lantevan.CustomBazinga.Pki.X509;
using Lantevan.Lss.Logic.CertificateCreation;

namespace Lantevan.Lss.Logic.Implementation.CertificateCreation
{
    public sealed class CertificateRequestStore : ICertificateRequestStore
    {
        public void RemoveRequest(X509Certificate2 certificate, StoreLocation storeLocation)
        {
            var store = CreatePrivateKeyLinkStore(storeLocation);
            store.RemoveBy(certificate);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            Justification = "Параметр UserCertificateInstaller.InstallCertificateIssuedByRequest(X509Certificate2 certificate) должен быть проверен.")]
        public void RestorePrivateKeyLink(X509Certificate2 certificate, StoreLocation storeLocation)
        {
            System.Security.Cryptography.CspParameters cryptoServiceProviderParameters;

            try
            {
                var store = CreatePrivateKeyLinkStore(storeLocation);
                cryptoServiceProviderParameters = store.FindBy(certificate);
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new InvalidOperationException(
                    "При установке сертификата не удалось привязать к нему закрытый ключ. Не найден запрос, который был сформирован для удостоверяющего центра.");
            }

            // Runs outside the try and only after a successful lookup, so exceptions from it are
            // not translated.
            certificate.SetPrivateKeyLink(cryptoServiceProviderParameters);
        }

        public void Save(
            Pkcs10CertificateRequest request, SignerProvider signer, StoreLocation storeLocation)
        {
            var store = CreatePrivateKeyLinkStore(storeLocation);
            store.Add(request, signer);
        }

        private static PrivateKeyLinkStore CreatePrivateKeyLinkStore(StoreLocation storeLocation)
        {
            return new PrivateKeyLinkStore(storeLocation);
        }
    }
}
