/*
 * Holds the input of a sign-and-encrypt task and carries it out. The data is first signed through
 * the base class's SignData, then the signed bytes are enveloped for the task's encryption
 * certificates by an IEncryptor. The constructor prepares the encryption certificates and the
 * signatures already present in the data. SignAndEncrypt stores the encrypted result in a field
 * that CreateReport then reads, so these steps must run in that order.
 */
namespace Lantevan.Lss.Logic.Implementation.Documents
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Common.Extensions;
    using Contracts.Tasks;
    using Logic.Cryptography;
    using Logic.Documents;

    /// <summary>
    /// Документ, подлежащий подписи и зашифровке.
    /// </summary>
    public sealed class DocumentToSignAndEncrypt: DocumentToSignCms
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="signAndEncryptTask">Типизированная задача.</param>
        /// <param name="signatureVerifier">Верификатор подписей в задачах.</param>
        public DocumentToSignAndEncrypt(SignAndEncryptTask signAndEncryptTask,
                                        ISignatureVerifier signatureVerifier)
            : base(signAndEncryptTask)
        {
            this.dataToSignAndEncrypt = signAndEncryptTask.DataToSignAndEncrypt;
            this.EncryptCertificates = DecodeEncryptCertificates(signAndEncryptTask.Certificates);
            // Existing signatures are computed once here from the unsigned input, so they describe
            // the data as it arrived, not the result of SignAndEncrypt.
            this.ExistingSigns = this.GetExistingSigns(signatureVerifier, signAndEncryptTask.DataToSignAndEncrypt);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Requested EncryptCertificates
        /// </summary>
        public List<X509Certificate2> EncryptCertificates { get; private set; }

        /// <summary>
        /// Requested ExistingSigns
        /// </summary>
        public List<Contracts.Model.VerificationItem> ExistingSigns { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Возвращает исходные данные.
        /// </summary>
        /// <returns>Исходные данные.</returns>
        public override byte[] GetRawData()
        {
            // Returns the original input, neither signed nor encrypted, so anything that displays
            // the document shows this plain content.
            return this.dataToSignAndEncrypt;
        }

        /// <summary>
        /// Подписать и зашифровать документ.
        /// </summary>
        /// <param name="signCertificate">Сертификат для подписи.</param>
        /// <param name="signer">Подписчик.</param>
        /// <param name="encryptor">Шифровальщик.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        /// <returns>Отчет.</returns>
        public Contracts.Reports.SignAndEncryptReport SignAndEncrypt(X509Certificate2 signCertificate,
                                                                     ISigner signer,
                                                                     IEncryptor encryptor,
                                                                     string requestId)
        {
            var signedData = this.SignData(signCertificate, signer, this.dataToSignAndEncrypt, false);
            // Encryption is applied to the output of signing, so the signature ends up inside the
            // encrypted envelope.
            this.EncryptData(encryptor, signedData);

            // The report must be built only after EncryptData has set encryptedData; if it were
            // called earlier, the field would still be null.
            return this.CreateReport(requestId, signCertificate);
        }

        #endregion

        #region Methods

        private Contracts.Reports.SignAndEncryptReport CreateReport(string requestId, X509Certificate2 certificate)
        {
            // The report holds the encrypted message and the signing certificate as JSON; the
            // encryption certificates are not included.
            var report = new Contracts.Reports.SignAndEncryptReport(requestId)
                {
                    SignedAndEncryptedData = this.encryptedData,
                    SignCertificateJson = certificate.ToJson()
                };

            return report;
        }

        /// <summary>
        /// Производит зашифровку.
        /// </summary>
        /// <param name="encryptor">Шифровальщик.</param>
        /// <param name="signedData">Подписанные данные.</param>
        private void EncryptData(IEncryptor encryptor, byte[] signedData)
        {
            // VerifyCertificate comes from the base document and, in Encryptor, decides whether
            // revocation and the standard checks run or only the validity period.
            var encryptionParameters = new Contracts.Model.EncryptionParameters
                {
                    Certificates = this.EncryptCertificates,
                    Data = signedData,
                    VerifyCertificate = this.VerifyCertificate
                };

            this.encryptedData = encryptor.Encrypt(encryptionParameters);
        }

        /// <summary>
        /// Данные для шифрования.
        /// </summary>
        private readonly byte[] dataToSignAndEncrypt;

        /// <summary>
        /// Зашифрованные данные.
        /// </summary>
        private byte[] encryptedData;

        #endregion
    }
}
