/*
 * Decrypts data that carries a signature and then verifies that signature. DecryptAndVerifySign is
 * the entry point. It decrypts, falls back to reading the plaintext as Base64 text when it is not
 * signed data, verifies the result as attached CMS and builds the report. Signs and GetRawData
 * read the verification result and need that call first; before it, they hit a null field.
 * GetDecryptCertificate returns null until then.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Documents;

namespace Lss.Logic.Implementation.Documents
{
    /// <summary>
    ///     Документ, необходимый для расшифровывания и проверки подписи.
    /// </summary>
    public sealed class DocumentToDecryptAndVerify : Document
    {
        private X509Certificate2 decryptCertificate;
        private byte[] decryptedData;
        private byte[] encryptedData;

        private SignatureVerificationInfo verificationInfo;

        /// <summary>
        ///     Конструктор.
        /// </summary>
        public DocumentToDecryptAndVerify(DecryptAndVerifyTask task)
            : base(task)
        {
            encryptedData = task.EnctyptedDataAndSign;
        }

        public List<VerificationItem> Signs
        {
            get { return verificationInfo.Signs; }
        }

        /// <summary>
        ///     Выполняет расшифровывание и проверку подписи.
        ///     Также выполняет проверку/валидацию сертификата, на котором была выполнена расшифровка.
        /// </summary>
        public DecryptAndVerifySignReport DecryptAndVerifySign(IDecryptor decryptor,
            ISignatureVerifier signatureVerifier)
        {
            Decrypt(decryptor);

            // For example, if the plaintext is the Base64 text of a signed message, IsSignedData
            // is false and the text is decoded to the signed bytes before verification.
            if (!HasSignedDataAfterDecrypt(signatureVerifier))
            {
                TryTreatDecrytedDataAsBase64();
            }

            VerifySignature(signatureVerifier);

            return CreateReport();
        }

        public X509Certificate2 GetDecryptCertificate()
        {
            return decryptCertificate;
        }

        public override byte[] GetRawData()
        {
            // The original content comes from the verifier's result, not from decryptedData.
            return verificationInfo.OriginalContent;
        }

        private static byte[] ConvertFromBase64(byte[] data)
        {
            // The bytes are read as UTF-8 text before Base64 decoding.
            string str = Encoding.UTF8.GetString(data);
            return Convert.FromBase64String(str);
        }

        private DecryptAndVerifySignReport CreateReport()
        {
            var report = new DecryptAndVerifySignReport(RequestId)
            {
                OriginalData = GetRawData(),
                VerifyReport = verificationInfo.ToReport(),
                DecryptionCertificateJson = decryptCertificate.ToJson()
            };
            return report;
        }

        private void Decrypt(IDecryptor decryptor)
        {
            DecryptInfo decryptInfo = decryptor.Decrypt(encryptedData, VerifyCertificate);
            decryptedData = decryptInfo.DecryptedData;
            decryptCertificate = decryptInfo.DecryptCertificate;
        }

        private bool HasSignedDataAfterDecrypt(ISignatureVerifier signatureVerifier)
        {
            return signatureVerifier.IsSignedData(decryptedData);
        }

        private void TryTreatDecrytedDataAsBase64()
        {
            try
            {
                // The decoded bytes are not checked again here; VerifySignature runs on them
                // either way.
                decryptedData = ConvertFromBase64(decryptedData);
            }
            catch (Exception ex)
            {
                // Any decoding failure, such as a FormatException for text that is not Base64, is
                // wrapped in InvalidOperationException with the original as the inner exception.
                throw new InvalidOperationException(
                    "После расшифрования данных не удалось определить формат подписи.", ex);
            }
        }

        private void VerifySignature(ISignatureVerifier signatureVerifier)
        {
            // Always attached mode, so the signed data must carry its own content.
            var parameters = new SignatureVerificationParameters(RequestId)
            {
                IsSignDetached = false,
                SignedData = decryptedData
            };
            verificationInfo = signatureVerifier.Verify(parameters);
        }
    }
}
