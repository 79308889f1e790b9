// Stand-in for Lantevan.CustomBazinga.Xml.XmlReference (the maker's PKI library, not available):
// a reference of an XML signature.
using System.Collections.Generic;

namespace Lantevan.CustomBazinga.Xml
{
    /// <summary>
    /// Ссылка подписи Xml.
    /// </summary>
    public sealed class XmlReference
    {
        /// <param name="digestAlgorithm">URI алгоритма хэширования.</param>
        /// <param name="transforms">Преобразования, по порядку.</param>
        /// <param name="id">Id ссылки; может быть пустым.</param>
        /// <param name="uri">URI подписываемых данных ("" - весь документ, "#id" - элемент).</param>
        /// <param name="type">Type ссылки; может быть пустым.</param>
        public XmlReference(string digestAlgorithm, List<XmlTransform> transforms, string id, string uri, string type)
        {
            DigestAlgorithm = digestAlgorithm;
            Transforms = transforms ?? new List<XmlTransform>();
            Id = id;
            Uri = uri;
            Type = type;
        }

        public string DigestAlgorithm { get; private set; }

        public List<XmlTransform> Transforms { get; private set; }

        public string Id { get; private set; }

        public string Uri { get; private set; }

        public string Type { get; private set; }
    }
}
