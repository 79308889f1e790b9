/*
 * Application-wide contracts: settings, access to the certificate store, the confirmation window's
 * answer, and two small value holders. AuthorizationInfo carries the certificate chosen while
 * authorizing an operation, with Empty for operations that need none. CertificateRequestParameters
 * bundles what a certificate request needs.
 */
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Logic.Cryptography;

namespace Lantevan.Lss.Logic
{
    /// <summary>
    /// Параметры работы приложения.
    /// </summary>
    public interface IAppSettings
    {
        /// <summary>
        /// The only setting here with a setter; the others are read-only through this interface.
        /// </summary>
        X509Certificate2 DefaultCertificate { get; set; }

        string DefaultCryptoProviderName { get; }

        IList<string> ForbiddenExtensions { get; }

        string HashAlgorithmOid { get; }
    }

    /// <summary>
    /// Хранилище сертификатов.
    /// </summary>
    public interface ICertificateStore
    {
        void AddToMyStore(X509Certificate2 certificate, StoreLocation storeLocation);

        X509Certificate2 FindCertificateWithPrivateKey(string certificateBase64);

        X509Certificate2 GetBySubjectIdentifier(SubjectIdentifier subjectIdentifier);

        X509Certificate2 GetByThumbprint(string thumbprint, StoreName storeName, StoreLocation storeLocation);

        X509Certificate2Collection GetSignApplicableCertificates(CertificateVerifyFlags verifyFlags);

        string ToJson(X509Certificate2 certificate);
    }

    /// <summary>
    /// Окно, которое сообщает решение пользователя. Реализуется окном WPF.
    /// </summary>
    public interface IOperationAccessor
    {
        /// <summary>
        /// Uses the same bool? type as the WPF Window.DialogResult, where null means no decision
        /// was made.
        /// </summary>
        bool? DialogResult { get; set; }
    }

    /// <summary>
    /// Результат авторизации: сертификат для операции, если он нужен.
    /// </summary>
    public sealed class AuthorizationInfo
    {
        /// <summary>
        /// A single shared instance whose Certificate is null. The private setter keeps it from
        /// being changed by anyone who holds it.
        /// </summary>
        public static readonly AuthorizationInfo Empty = new AuthorizationInfo(null);

        public AuthorizationInfo(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; private set; }
    }

    /// <summary>
    /// Параметры запроса на сертификат.
    /// </summary>
    public sealed class CertificateRequestParameters
    {
        public CryptoProviders.ICryptoProvider CryptoProvider { get; set; }

        public string ContainerNameForCsp { get; set; }

        public List<string> ExtеndedKeyUsages { get; set; }

        public string Pin { get; set; }

        public string Subject { get; set; }
    }
}
