/*
 * Installs a certificate issued for an earlier request into the current user's personal store,
 * joined to the private key that was generated with that request.
 */
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CertificateCreation;

namespace Lantevan.Lss.Logic.Implementation.CertificateCreation
{
    /// <summary>
    /// Предоставляет сервис для установки сертификата пользователя.
    /// </summary>
    public sealed class UserCertificateInstaller
    {
        private readonly ICertificateStore certificateStore;
        private readonly ICertificateRequestStore requestStore;

        public UserCertificateInstaller(ICertificateRequestStore requestStore, ICertificateStore certificateStore)
        {
            requestStore.AssertNotNull("certificateRequestStore");
            certificateStore.AssertNotNull("certificateStore");

            this.requestStore = requestStore;
            this.certificateStore = certificateStore;
        }

        public void InstallCertificateIssuedByRequest(X509Certificate2 certificate)
        {
            certificate.AssertNotNull("certificate");

            // Order matters here. The key link is restored before the certificate is stored, and
            // the request record is removed only after the certificate is added, so a failure in
            // either earlier step leaves the record in place.
            requestStore.RestorePrivateKeyLink(certificate, StoreLocation.CurrentUser);
            certificateStore.AddToMyStore(certificate, StoreLocation.CurrentUser);
            requestStore.RemoveRequest(certificate, StoreLocation.CurrentUser);
        }
    }
}
