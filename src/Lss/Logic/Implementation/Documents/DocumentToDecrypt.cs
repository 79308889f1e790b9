/*
 * A document that decrypts a task's encrypted data once and reuses the result. DecryptInternal
 * calls the decryptor on first use and then sets a flag, so Decrypt, GetRawData and the report
 * share one decryption. GetDecryptCertificate can fetch the certificate without decrypting; a
 * later decryption replaces it with the one the decryptor returns.
 */
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Documents;

namespace Lss.Logic.Implementation.Documents
{
    /// <summary>
    ///     Документ, который необходимо расшифровать.
    /// </summary>
    public sealed class DocumentToDecrypt : Document
    {
        private X509Certificate2 decryptCertificate;
        private byte[] decryptedData;
        private IDecryptor decryptor;
        private byte[] encryptedData;
        private bool isDecrypted;

        /// <summary>
        ///     Конструктор.
        /// </summary>
        public DocumentToDecrypt(DecryptTask task, IDecryptor decryptor)
            : base(task)
        {
            encryptedData = task.EncryptedData;
            this.decryptor = decryptor;
        }

        /// <summary>
        ///     Выполняет расшифровку документа.
        ///     Также выполняет проверку/валидацию сертификата, на котором была выполнена расшифровка.
        /// </summary>
        public DecryptReport Decrypt()
        {
            DecryptInternal();
            return CreateReport();
        }

        /// <summary>
        ///     Возвращает сертификат, необходимый для расшифрования.
        /// </summary>
        public X509Certificate2 GetDecryptCertificate()
        {
            // Caches the certificate; once a decryption has run it is already set, so no lookup
            // happens.
            if (decryptCertificate == null)
            {
                decryptCertificate = decryptor.GetDecryptCertificate(encryptedData);
            }
            return decryptCertificate;
        }

        /// <summary>
        ///     Возвращает данные.
        /// </summary>
        public override byte[] GetRawData()
        {
            DecryptInternal();
            return decryptedData;
        }

        private DecryptReport CreateReport()
        {
            // DecryptedData is evaluated first, and GetRawData returns the cached result because
            // Decrypt has already run, so decryptCertificate is set when it is read.
            return new DecryptReport(RequestId)
            {
                DecryptedData = GetRawData(),
                DecryptionCertificateJson = decryptCertificate.ToJson()
            };
        }

        private void DecryptInternal()
        {
            // Repeat calls are skipped, but the flag is set only after a successful call, so a
            // decryption that threw is attempted again next time.
            if (isDecrypted)
            {
                return;
            }

            DecryptInfo decryptInfo = decryptor.Decrypt(encryptedData, VerifyCertificate);
            decryptedData = decryptInfo.DecryptedData;
            decryptCertificate = decryptInfo.DecryptCertificate;

            isDecrypted = true;
        }
    }
}
