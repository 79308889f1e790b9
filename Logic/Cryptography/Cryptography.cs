/*
 * Contracts for the cryptographic operations (certificate checks, CMS signing, encryption,
 * decryption, signature verification, hashing and timestamps) and the parameter objects passed to
 * them. SignatureParameters gathers the data, signer certificate, detached mode, certificate-check
 * switch and an optional timestamp server for ISigner.Sign. TspConnectionParameters holds the
 * server URL and an optional timeout.
 */
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Contracts.Model;
using Nelibur.Sword.DataStructures;

namespace Lantevan.Lss.Logic.Cryptography
{
    public interface ICertificateVerifier
    {
        /// <summary>
        /// flags is a bit set. Aliases such as Trusted or Expired equal Chain or Time, and
        /// StandardChecks combines Chain and Time without Revocation.
        /// </summary>
        bool IsVerified(X509Certificate2 certificate, CertificateVerifyFlags flags);

        void Verify(X509Certificate2 certificate, CertificateVerifyFlags flags);

        void Verify(List<X509Certificate2> certificates, CertificateVerifyFlags flags);
    }

    public interface IDecryptor
    {
        DecryptInfo Decrypt(byte[] encryptedData, bool verifyCertificate);

        X509Certificate2 GetDecryptCertificate(byte[] encryptedData);
    }

    public interface IEncryptor
    {
        byte[] Encrypt(EncryptionParameters encryptionParameters);
    }

    /// <summary>
    /// Вычисляет хэш данных.
    /// </summary>
    public interface IHasher
    {
        byte[] ComputeHash(byte[] data);
    }

    public interface ISignatureVerifier
    {
        byte[] GetSignedContent(byte[] signedData);

        bool IsSignedData(byte[] data);

        SignatureVerificationInfo Verify(SignatureVerificationParameters verificationParameters);
    }

    public interface ISigner
    {
        byte[] Sign(SignatureParameters signatureParameters);
    }

    public interface ITimeStampService
    {
        /// <summary>
        /// Returns nothing, so any timestamps must be added to the SignedCms object passed in.
        /// </summary>
        void AddTimeStamps(SignedCms signedCms, TspConnectionParameters tspConnectionParameters);
    }

    /// <summary>
    /// Выбор сертификата пользователем.
    /// </summary>
    public interface IDialogCertificateSelector
    {
        void TryActivate();

        /// <returns>Выбранный сертификат или null, если пользователь отказался.</returns>
        X509Certificate2 SelectCertificate(bool showMakeDefaultOption, CertificateVerifyFlags verifyFlags);
    }

    /// <summary>
    /// Параметры подписи CMS.
    /// </summary>
    public sealed class SignatureParameters
    {
        public byte[] Data { get; set; }

        /// <summary>
        /// Исходные данные имеющейся открепленной подписи.
        /// </summary>
        public byte[] OriginalData { get; set; }

        public X509Certificate2 Certificate { get; set; }

        public bool IsDetach { get; set; }

        /// <summary>
        /// An empty Option, rather than null, means no timestamp server is used.
        /// </summary>
        public Option<TspConnectionParameters> TspConnection { get; set; }

        public bool VerifyCertificate { get; set; }
    }

    /// <summary>
    /// Подключение к серверу штампов времени.
    /// </summary>
    public sealed class TspConnectionParameters
    {
        public TspConnectionParameters(string url, int? timeout)
        {
            Url = url;
            // The timeout stays nullable, so "not given" is kept distinct from any number.
            Timeout = timeout;
        }

        public string Url { get; private set; }

        /// <summary>
        /// Таймаут в миллисекундах.
        /// </summary>
        public int? Timeout { get; private set; }
    }
}
