/*
 * Base for documents that sign CMS data. The constructor keeps the signing certificate text and
 * the time-stamp server settings from the task. GetExistingSigns reads the signatures already in
 * the data. SignData builds the signature parameters, adding a time-stamp connection only when a
 * server address is set.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks.Base;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Documents;
using Nelibur.Sword.DataStructures;
using Nelibur.Sword.Extensions;

namespace Lantevan.Lss.Logic.Implementation.Documents
{
    /// <summary>
    ///     Базовый класс для подписи CMS.
    /// </summary>
    public abstract class DocumentToSignCms : Document, IDocumentWithSignCertificate
    {
        private readonly int? tspServerTimeoutInMilliseconds;

        private readonly string tspServerUrl;

        protected DocumentToSignCms(SignCmsTask signCmsTask)
            : base(signCmsTask)
        {
            SignCertificateBase64 = signCmsTask.SignCertificate;
            tspServerUrl = signCmsTask.TspServerUrl;
            tspServerTimeoutInMilliseconds = signCmsTask.TspServerTimeoutInMilliseconds;
        }

        public string SignCertificateBase64 { get; private set; }

        protected List<VerificationItem> GetExistingSigns(ISignatureVerifier signatureVerifier, byte[] data,
            byte[] origianlData = null)
        {
            // Unsigned data returns a new empty list without calling Verify.
            if (!signatureVerifier.IsSignedData(data))
            {
                return new List<VerificationItem>();
            }
            // Detached mode depends only on originalData being non-null, so an empty array still
            // selects it.
            var parameters = new SignatureVerificationParameters(RequestId)
            {
                IsSignDetached = (origianlData != null),
                OriginalContent = origianlData,
                SignedData = data
            };
            SignatureVerificationInfo info = signatureVerifier.Verify(parameters);
            return info.Signs;
        }

        protected byte[] SignData(X509Certificate2 signCertificate, ISigner signer, byte[] data, bool isDetach,
            byte[] originalData = null)
        {
            // A null, empty or whitespace server address gives an empty connection option;
            // otherwise the timeout, which may be null, travels with the address.
            // VerifyCertificate comes from the base document.
            var signatureParameters = new SignatureParameters
            {
                Data = data,
                OriginalData = originalData,
                Certificate = signCertificate,
                IsDetach = isDetach,
                TspConnection = Lantevan.Lss.Common.Extensions.StringExtensions.IsNullOrWhiteSpace(tspServerUrl)
                    ? Option<TspConnectionParameters>.Empty
                    : new TspConnectionParameters(tspServerUrl, tspServerTimeoutInMilliseconds).ToOption(),
                VerifyCertificate = VerifyCertificate
            };
            return signer.Sign(signatureParameters);
        }
    }
}
