/*
 * Represents an XML signing task. The task's XML is kept as bytes. On Sign, these bytes are
 * combined with the task's signature location, signature id, canonicalization method and
 * references into an XmlSignInfo, which an XmlSigner turns into the signature. The signature and
 * digest algorithms are both picked from the signing certificate, so the same task can produce
 * different algorithms for different certificates.
 */
namespace Lantevan.Lss.Logic.Implementation.Documents
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using CustomBazinga.Xml;

    using Common.Extensions;
    using Contracts.Tasks.Xml;
    using Logic.Documents;

    /// <summary>
    /// Документ, подлежащий подписи Xml.
    /// </summary>
    public sealed class DocumentToSignXml : Document, IDocumentWithSignCertificate
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="task">Типизированная задача.</param>
        public DocumentToSignXml(SignXmlTask task) : base(task)
        {
            this.task = task;
            // The XML is converted once here, and the same bytes are returned by GetRawData and
            // passed to the signer, so what is shown and what is signed match.
            this.xmlBinaryData = XmlUtils.ConvertToBytes(task.Xml);
            this.SignCertificateBase64 = task.SignCertificate;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Requested SignCertificateBase64
        /// </summary>
        public string SignCertificateBase64 {get; private set;}

        #endregion

        #region Public Methods

        /// <summary>
        /// Возвращает исходные данные документа.
        /// </summary>
        /// <returns>Исходные данные документа.</returns>
        public override byte[] GetRawData()
        {
            return this.xmlBinaryData;
        }

        /// <summary>
        /// Подписать документ.
        /// </summary>
        /// <param name="certificate">Сертификат для подписи.</param>
        /// <param name="xmlSigner">Подписчик.</param>
        /// <returns>Подпись.</returns>
        public byte[] Sign(X509Certificate2 certificate, XmlSigner xmlSigner)
        {
            var xmlSignInfo = this.GetXmlSignerInfo(this.task, certificate);

            return xmlSigner.Sign(xmlSignInfo);
        }

        #endregion

        #region Methods

        private List<XmlTransform> GetTransforms(List<TransformInfo> transforms)
        {
            // ConvertAll keeps the order of the task's transforms, which matters because XML
            // signature transforms are applied in sequence.
            return transforms.ConvertAll(x => new XmlTransform(x.Algorithm, x.TransformValue));
        }

        private XmlReference GetXmlReference(X509Certificate2 certificate, ReferenceInfo referenceInfo)
        {
            // The digest algorithm is looked up again for every reference, so all references of
            // one signature use the certificate's digest algorithm.
            var digestAlgorithm = XmlAlgorithmFinder.GetDigestAlgorithm(certificate);

            return new XmlReference(digestAlgorithm, 
                                    GetTransforms(referenceInfo.Transforms), 
                                    referenceInfo.Id, 
                                    referenceInfo.Uri, 
                                    referenceInfo.Type);
        }

        private XmlSignInfo GetXmlSignerInfo(SignXmlTask task, X509Certificate2 certificate)
        {
            // The signature method depends on the certificate, so it is resolved here rather than
            // taken from the task.
            var signatureMethod = XmlAlgorithmFinder.GetSignatureAlgorithm(certificate);

            var xmlSignInfo = new XmlSignInfo
            {
                SignatureLocationPath = task.SignatureLocationPath,
                SignatureId = task.SignatureId, 
                Xml = this.xmlBinaryData,
                CanonicalizationMethod = task.CanonicalizationMethod,
                Certificate = certificate,
                SignatureMethod = signatureMethod
            };

            // References are added in the order the task lists them; an empty list adds none.
            foreach (var reference in task.References)
            {
                var xmlReference = this.GetXmlReference(certificate, reference);
                xmlSignInfo.References.Add(xmlReference);
            }

            return xmlSignInfo;
        }

        /// <summary>
        /// Типизированная задача.
        /// </summary>
        private readonly SignXmlTask task;

        /// <summary>
        /// Данные xml документа.
        /// </summary>
        private readonly byte[] xmlBinaryData;

        #endregion
    }
}
