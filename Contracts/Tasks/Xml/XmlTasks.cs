/*
 * Data contracts for signing and verifying XML. SignXmlTask carries the document text, the signer
 * certificate, the place for the signature and a list of references, each with its own list of
 * transforms. VerifySignedXmlTask carries only the signed document.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.Lss.Contracts.Tasks.Base;

namespace Lantevan.Lss.Contracts.Tasks.Xml
{
    [DataContract]
    public class SignXmlTask : VisualizableTask
    {
        [DataMember]
        public string Xml { get; set; }

        /// <summary>
        /// Declared here because SignXmlTask derives from VisualizableTask rather than SignCmsTask.
        /// For the same reason it has no timestamp server settings.
        /// </summary>
        [DataMember]
        public string SignCertificate { get; set; }

        /// <summary>
        /// XPath элемента, в который помещается подпись.
        /// </summary>
        [DataMember]
        public string SignatureLocationPath { get; set; }

        [DataMember]
        public string SignatureId { get; set; }

        [DataMember]
        public string CanonicalizationMethod { get; set; }

        [DataMember]
        public List<ReferenceInfo> References { get; set; }
    }

    [DataContract]
    public class ReferenceInfo
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Uri { get; set; }

        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Each reference owns its own transform list; no transforms are shared between references.
        /// </summary>
        [DataMember]
        public List<TransformInfo> Transforms { get; set; }
    }

    [DataContract]
    public class TransformInfo
    {
        [DataMember]
        public string Algorithm { get; set; }

        [DataMember]
        public string TransformValue { get; set; }
    }

    [DataContract]
    public class VerifySignedXmlTask : VisualizableTask
    {
        [DataMember]
        public string SignedXml { get; set; }
    }
}
