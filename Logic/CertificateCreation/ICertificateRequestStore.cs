using System.Security.Cryptography.X509Certificates;
using Lantevan.CustomBazinga.Pki.CertificateRequests;

namespace Lantevan.Lss.Logic.CertificateCreation
{
    /// <summary>
    /// Хранилище сформированных запросов на сертификат и ссылок на их закрытые ключи.
    /// </summary>
    public interface ICertificateRequestStore
    {
        void RemoveRequest(X509Certificate2 certificate, StoreLocation storeLocation);

        void RestorePrivateKeyLink(X509Certificate2 certificate, StoreLocation storeLocation);

        void Save(Pkcs10CertificateRequest request, SignerProvider signer, StoreLocation storeLocation);
    }
}
