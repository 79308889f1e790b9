/*
 * Wraps a document's bytes in a CMS enveloped message encrypted for a set of recipient
 * certificates, after those certificates are passed to the injected certificate verifier. Encrypt
 * builds the content, runs VerifyCertificates, turns the certificates into recipients and returns
 * the encoded message. The verifier is the only state the class holds.
 */
namespace Lantevan.Lss.Logic.Implementation.Cryptography
{
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;

    using Contracts.Model;
    using Logic.Cryptography;

    /// <summary>
    /// Шифрование документов.
    /// </summary>
    public sealed class Encryptor : IEncryptor
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="certificateVerifier">Верификатор сертификата.</param>
        public Encryptor(ICertificateVerifier certificateVerifier)
        {
            this.certificateVerifier = certificateVerifier;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Зашифровать.
        /// </summary>
        /// <param name="encryptionParameters">Параметры шифровки.</param>
        /// <returns>Зашифрованные данные.</returns>
        public byte[] Encrypt(EncryptionParameters encryptionParameters)
        {
            var contentInfo = new ContentInfo(encryptionParameters.Data);
            var envelopedCms = new EnvelopedCms(contentInfo);

            // Verification runs before anything is encrypted, so if Verify throws, no message is
            // produced.
            this.VerifyCertificates(encryptionParameters);
            var certificateCollection = new X509Certificate2Collection(encryptionParameters.Certificates.ToArray());
            // Each recipient is identified in the message by its certificate's issuer name and
            // serial number.
            var recipientCollection = new CmsRecipientCollection(SubjectIdentifierType.IssuerAndSerialNumber,
                                                                 certificateCollection);

            envelopedCms.Encrypt(recipientCollection);

            // Encode returns the whole enveloped message as ASN.1 DER bytes.
            return envelopedCms.Encode();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Проверка сертификатов.
        /// </summary>
        /// <param name="encryptionParameters">Параметры для зашифровки.</param>
        private void VerifyCertificates(EncryptionParameters encryptionParameters)
        {
            // With VerifyCertificate set, the certificates get the standard checks plus
            // revocation; otherwise only their validity period is checked.
            var flags = encryptionParameters.VerifyCertificate
                ? CertificateVerifyFlags.StandardChecks | CertificateVerifyFlags.AccountForRevocation
                : CertificateVerifyFlags.CheckValidityTime;

            this.certificateVerifier.Verify(encryptionParameters.Certificates, flags);
        }

        /// <summary>
        /// Верификатор сертификата.
        /// </summary>
        private readonly ICertificateVerifier certificateVerifier;

        #endregion
    }
}
