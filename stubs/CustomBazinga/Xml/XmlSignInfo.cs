// Stand-in for Lantevan.CustomBazinga.Xml.XmlSignInfo (the maker's PKI library, not available):
// what XmlSigner needs to sign an XML document.
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Lantevan.CustomBazinga.Xml
{
    /// <summary>
    /// Параметры подписи Xml.
    /// </summary>
    public sealed class XmlSignInfo
    {
        public XmlSignInfo()
        {
            References = new List<XmlReference>();
        }

        /// <summary>
        /// XPath элемента, в который помещается подпись; пусто - корневой элемент.
        /// </summary>
        public string SignatureLocationPath { get; set; }

        /// <summary>
        /// Id элемента Signature; может быть пустым.
        /// </summary>
        public string SignatureId { get; set; }

        /// <summary>
        /// Документ.
        /// </summary>
        public byte[] Xml { get; set; }

        /// <summary>
        /// URI алгоритма канонизации SignedInfo; пусто - C14N.
        /// </summary>
        public string CanonicalizationMethod { get; set; }

        /// <summary>
        /// Сертификат подписи с закрытым ключом.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// URI алгоритма подписи.
        /// </summary>
        public string SignatureMethod { get; set; }

        /// <summary>
        /// Ссылки.
        /// </summary>
        public List<XmlReference> References { get; private set; }
    }
}
