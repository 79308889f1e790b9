/*
 * A document to be signed, built from a sign task. The constructor records any signatures already
 * present in the data to sign, using the base class check. Sign signs the same data through the
 * base helper and returns a report holding the signed bytes and the certificate as JSON.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Documents;
using Nelibur.Sword.Extensions;

namespace Lantevan.Lss.Logic.Implementation.Documents
{
    /// <summary>
    ///     Документ, который необходимо подписать.
    /// </summary>
    public sealed class DocumentToSign : DocumentToSignCms
    {
        private readonly SignTask signTask;

        public DocumentToSign(SignTask signTask, ISignatureVerifier signatureVerifier)
            : base(signTask)
        {
            this.signTask = signTask;
            // This runs in the constructor, so a failure while verifying existing signatures
            // prevents the document from being created.
            ExistingSigns = GetExistingSigns(signatureVerifier, signTask.DataToSign, signTask.OriginalData);
        }

        public List<VerificationItem> ExistingSigns { get; private set; }

        public override byte[] GetRawData()
        {
            // Non-empty original data wins; for a null or empty array, the data to sign is
            // returned instead.
            return signTask.OriginalData.IsNullOrEmpty() ? signTask.DataToSign : signTask.OriginalData;
        }

        /// <summary>
        ///     Выполняет подпись документа.
        /// </summary>
        public SignReport Sign(X509Certificate2 signCertificate, ISigner signer)
        {
            // Detached mode is the inverse of IsAttached, and the original data is passed along as
            // the detached content.
            byte[] signedData = SignData(signCertificate, signer, signTask.DataToSign, !signTask.IsAttached,
                signTask.OriginalData);

            return CreateReport(signCertificate, signedData);
        }

        private SignReport CreateReport(X509Certificate2 signCertificate, byte[] signedData)
        {
            return new SignReport(RequestId)
            {
                SignedData = signedData,
                SignCertificateJson = signCertificate.ToJson()
            };
        }
    }
}
