// Stand-in for Lantevan.CustomBazinga.Xml (the maker's PKI library, not available): loading and
// saving the documents that XmlSigner and XmlSignVerifier work on.
using System.IO;
using System.Text;
using System.Xml;

namespace Lantevan.CustomBazinga.Xml
{
    internal static class XmlDocuments
    {
        /// <summary>
        /// Загружает документ, сохраняя пробелы (от них зависит подпись).
        /// </summary>
        public static XmlDocument Load(byte[] xml)
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            using (var stream = new MemoryStream(xml))
            {
                document.Load(stream);
            }
            return document;
        }

        /// <summary>
        /// Сохраняет документ в кодировке из его заголовка (без заголовка - UTF-8), без BOM.
        /// </summary>
        public static byte[] Save(XmlDocument document)
        {
            var declaration = document.FirstChild as XmlDeclaration;
            var encoding = declaration == null || string.IsNullOrEmpty(declaration.Encoding)
                ? new UTF8Encoding(false)
                : Encoding.GetEncoding(declaration.Encoding);
            return encoding.GetBytes(document.OuterXml);
        }
    }
}
