/*
 * Internal results of encryption, decryption and signature verification, and their conversion into
 * serializable reports. VerificationItem forms a tree of signatures and co-signatures. Its
 * ToReport walks the tree recursively and folds each item's signature and certificate results into
 * one SignatureReport. SignatureVerificationInfo maps its list of signs the same way into a
 * VerifyReport that keeps the request id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts.Reports;

namespace Lantevan.Lss.Contracts.Model
{
    /// <summary>
    /// Результат проверки одной подписи и ее соподписей.
    /// </summary>
    public class VerificationItem
    {
        public bool IsSignValid { get; set; }

        public string ErrorMessage { get; set; }

        public CertificateVerificationInfo CertificateInfo { get; set; }

        public List<VerificationItem> CoSigns { get; set; }

        /// <summary>
        /// CertificateInfo must be set; if it is null, this throws NullReferenceException.
        /// Recursion depth follows the nesting of co-signatures.
        /// </summary>
        public SignatureReport ToReport()
        {
            // The item is valid only when both the signature and its certificate passed. Messages
            // keep the non-null errors, signature first, so two clean checks give an empty list. A
            // null CoSigns becomes an empty list, never null.
            return new SignatureReport
            {
                IsValid = IsSignValid && CertificateInfo.IsValid,
                Messages = new[] { ErrorMessage, CertificateInfo.ErrorMessage }.Where(x => x != null).ToList(),
                CertificateJson = CertificateInfo.Certificate == null ? null : CertificateInfo.Certificate.ToJson(),
                CoSignatures = (CoSigns ?? new List<VerificationItem>()).ConvertAll(x => x.ToReport())
            };
        }
    }

    public class CertificateVerificationInfo
    {
        public X509Certificate2 Certificate { get; set; }

        public bool IsValid { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class SignatureVerificationInfo
    {
        public SignatureVerificationInfo(string requestId)
        {
            RequestId = requestId;
        }

        public string RequestId { get; private set; }

        public byte[] OriginalContent { get; set; }

        public List<VerificationItem> Signs { get; set; }

        public VerifyReport ToReport()
        {
            // Signs must not be null, or ConvertAll throws. Report order follows the order of
            // Signs.
            return new VerifyReport(RequestId) { Signatures = Signs.ConvertAll(x => x.ToReport()) };
        }
    }

    public class SignatureVerificationParameters
    {
        public SignatureVerificationParameters(string requestId)
        {
            RequestId = requestId;
        }

        public string RequestId { get; private set; }

        public bool IsSignDetached { get; set; }

        public byte[] OriginalContent { get; set; }

        public byte[] SignedData { get; set; }
    }

    public class EncryptionParameters
    {
        public List<X509Certificate2> Certificates { get; set; }

        public byte[] Data { get; set; }

        public bool VerifyCertificate { get; set; }
    }

    public class DecryptInfo
    {
        public X509Certificate2 DecryptCertificate { get; set; }

        public byte[] DecryptedData { get; set; }
    }
}
