// Stand-in for Lantevan.CustomBazinga.Xml.XmlSignVerificationResult (the maker's PKI library, not
// available): the result of checking one XML signature.
using System;
using System.Security.Cryptography.X509Certificates;
using Nelibur.Sword.DataStructures;

namespace Lantevan.CustomBazinga.Xml
{
    /// <summary>
    /// Результат проверки одной подписи Xml.
    /// </summary>
    public sealed class XmlSignVerificationResult
    {
        public XmlSignVerificationResult(bool isVerified, Option<Exception> exception, X509Certificate2 signatureCertificate)
        {
            IsVerified = isVerified;
            Exception = exception ?? Option<Exception>.Empty;
            SignatureCertificate = signatureCertificate;
        }

        /// <summary>
        /// Подпись верна.
        /// </summary>
        public bool IsVerified { get; private set; }

        /// <summary>
        /// Причина, по которой подпись не верна.
        /// </summary>
        public Option<Exception> Exception { get; private set; }

        /// <summary>
        /// Сертификат из KeyInfo подписи; null, если его нет.
        /// </summary>
        public X509Certificate2 SignatureCertificate { get; private set; }
    }
}
