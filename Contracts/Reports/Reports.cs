/*
 * Data-contract reports returned for each kind of task. All derive from Report, which carries the
 * task's RequestId. Only members marked DataMember are serialized, and certificate fields are JSON
 * text, not certificate objects.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.Lss.Contracts.Reports
{
    /// <summary>
    /// Отчет о выполнении задачи.
    /// </summary>
    [DataContract]
    public class Report
    {
        /// <summary>
        /// DataContractSerializer does not run constructors when it deserializes, so on that path
        /// RequestId comes only from the serialized data.
        /// </summary>
        public Report(string requestId)
        {
            RequestId = requestId;
        }

        [DataMember]
        public string RequestId { get; set; }
    }

    [DataContract]
    public class SignReport : Report
    {
        public SignReport(string requestId) : base(requestId)
        {
        }

        [DataMember]
        public byte[] SignedData { get; set; }

        [DataMember]
        public string SignCertificateJson { get; set; }
    }

    [DataContract]
    public class SignAndEncryptReport : Report
    {
        public SignAndEncryptReport(string requestId) : base(requestId)
        {
        }

        [DataMember]
        public byte[] SignedAndEncryptedData { get; set; }

        [DataMember]
        public string SignCertificateJson { get; set; }
    }

    [DataContract]
    public class EncryptReport : Report
    {
        public EncryptReport(string requestId) : base(requestId)
        {
        }

        [DataMember]
        public byte[] EncryptedData { get; set; }
    }

    [DataContract]
    public class DecryptReport : Report
    {
        public DecryptReport(string requestId) : base(requestId)
        {
        }

        [DataMember]
        public byte[] DecryptedData { get; set; }

        [DataMember]
        public string DecryptionCertificateJson { get; set; }
    }

    [DataContract]
    public class DecryptAndVerifySignReport : Report
    {
        public DecryptAndVerifySignReport(string requestId) : base(requestId)
        {
        }

        [DataMember]
        public byte[] OriginalData { get; set; }

        /// <summary>
        /// Nests a complete verification result for the decrypted data. The nested report carries
        /// its own RequestId field.
        /// </summary>
        [DataMember]
        public VerifyReport VerifyReport { get; set; }

        [DataMember]
        public string DecryptionCertificateJson { get; set; }
    }

    [DataContract]
    public class VerifyReport : Report
    {
        public VerifyReport(string requestId) : base(requestId)
        {
        }

        /// <summary>
        /// One entry per top-level signature; co-signatures nest inside each entry.
        /// </summary>
        [DataMember]
        public List<SignatureReport> Signatures { get; set; }
    }

    /// <summary>
    /// Результат проверки одной подписи.
    /// </summary>
    [DataContract]
    public class SignatureReport
    {
        /// <summary>
        /// Подпись верна и сертификат прошел проверку.
        /// </summary>
        [DataMember]
        public bool IsValid { get; set; }

        /// <summary>
        /// As built by VerificationItem.ToReport, this holds the signature error and then the
        /// certificate error, and is empty when both checks passed.
        /// </summary>
        [DataMember]
        public List<string> Messages { get; set; }

        /// <summary>
        /// Set to null by VerificationItem.ToReport when no certificate was known for the
        /// signature.
        /// </summary>
        [DataMember]
        public string CertificateJson { get; set; }

        /// <summary>
        /// Recursive: each co-signature report has the same shape and may have co-signatures of its
        /// own.
        /// </summary>
        [DataMember]
        public List<SignatureReport> CoSignatures { get; set; }
    }

    [DataContract]
    public class SignXmlReport : Report
    {
        public SignXmlReport(string requestId) : base(requestId)
        {
        }

        [DataMember]
        public string SignedXml { get; set; }
    }

    [DataContract]
    public class CertificateRequestReport : Report
    {
        public CertificateRequestReport(string requestId) : base(requestId)
        {
        }

        /// <summary>
        /// Запрос PKCS#10 в Base64.
        /// </summary>
        [DataMember]
        public string Request { get; set; }
    }

    [DataContract]
    public class HashReport : Report
    {
        public HashReport(string requestId) : base(requestId)
        {
        }

        /// <summary>
        /// Raw hash bytes, not a Base64 or hex string.
        /// </summary>
        [DataMember]
        public byte[] Hash { get; set; }
    }
}
