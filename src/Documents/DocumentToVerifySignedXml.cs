/*
 * Checks the signatures of a signed XML document. For each signature it records whether the
 * signature itself verified and, separately, whether its certificate passed verification and is
 * meant for digital signatures. VerifyXml sends the XML bytes to an XmlSignVerifier, converts each
 * result into a VerificationItem, stores the list in Signs and returns it inside a
 * SignatureVerificationInfo.
 */
namespace Lantevan.Lss.Logic.Implementation.Documents
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Nelibur.Sword.Extensions;

    using CustomBazinga.Xml;

    using NLog;

    using Common.Extensions;
    using Contracts.Model;
    using Contracts.Tasks.Xml;
    using Logic.Cryptography;
    using Logic.Documents;

    /// <summary>
    /// Документ, подпись Xml которого необходимо проверить.
    /// </summary>
    public sealed class DocumentToVerifySignedXml : Document
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="task">Типизированная задача.</param>
        public DocumentToVerifySignedXml(VerifySignedXmlTask task)
            : base(task)
        {
            this.signedXmlBinaryData = XmlUtils.ConvertToBytes(task.SignedXml);
            // Signs starts as an empty list so it is never null before VerifyXml replaces it.
            this.Signs = new List<VerificationItem>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Requested Signs
        /// </summary>
        public List<VerificationItem> Signs { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Возвращает исходные данные.
        /// </summary>
        /// <returns>исходные данные.</returns>
        public override byte[] GetRawData()
        {
            return this.signedXmlBinaryData;
        }

        /// <summary>
        /// Проверяет подписанный Xml документ.
        /// </summary>
        /// <param name="xmlSignVerifier">Верификатор Xml подписей.</param>
        /// <returns>Информация о результатах верификации подписей.</returns>
        public SignatureVerificationInfo VerifyXml(XmlSignVerifier xmlSignVerifier, ICertificateVerifier certificateVerifier)
        {
            // Each call replaces Signs with a new list holding one item per result returned by
            // CheckSignatures, in the same order.
            this.Signs = xmlSignVerifier.CheckSignatures(this.signedXmlBinaryData).ConvertAll(x => ToVerificationItem(x, certificateVerifier));

            return new SignatureVerificationInfo(this.RequestId)
                {
                    Signs = this.Signs
                };
        }

        #endregion

        #region Methods

        private CertificateVerificationInfo GetCertificateInfo(X509Certificate2 certificate, ICertificateVerifier certificateVerifier)
        {
            var certificateInfo = new CertificateVerificationInfo();
            // A signature without a certificate gets only an error message; no verification is
            // attempted and IsValid is not set.
            if (certificate == null)
            {
                certificateInfo.ErrorMessage = "Для подписи Xml не найден сертификат.";
                return certificateInfo;
            }

            // The certificate is stored before the checks, so it is reported even when
            // verification fails.
            certificateInfo.Certificate = certificate;
            try
            {
                // Unlike encryption, XML verification always checks the certificate with the
                // standard checks and revocation.
                const CertificateVerifyFlags flags =
                    CertificateVerifyFlags.StandardChecks | CertificateVerifyFlags.AccountForRevocation;
                certificateVerifier.Verify(certificate, flags);

                if (!certificate.HasDigitalSignatureKeyUsage())
                {
                    throw new InvalidOperationException("Сертификат не предназначен для подписи документов.");
                }

                // IsValid becomes true only when both the verifier and the key usage check pass;
                // an exception from either leaves it unset, and its message becomes the error.
                certificateInfo.IsValid = true;
            }
            catch (Exception ex)
            {
                certificateInfo.ErrorMessage = ex.Message;
            }

            return certificateInfo;
        }

        private VerificationItem ToVerificationItem(XmlSignVerificationResult xmlItem, ICertificateVerifier certificateVerifier)
        {
            // A verification exception, if present, is logged here, and its message is also copied
            // into the item's error message.
            xmlItem.Exception
                .Do(x => logger.Error(x));

            var item = new VerificationItem
                {
                    IsSignValid = xmlItem.IsVerified,
                    ErrorMessage = xmlItem.Exception.Map(x => x.Message).Value,
                    CertificateInfo = this.GetCertificateInfo(xmlItem.SignatureCertificate, certificateVerifier)
                };

            return item;
        }

        /// <summary>
        /// Данные подписанного xml документа.
        /// </summary>
        private readonly byte[] signedXmlBinaryData;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        #endregion
    }
}
