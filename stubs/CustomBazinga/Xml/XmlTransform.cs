// Stand-in for Lantevan.CustomBazinga.Xml.XmlTransform (the maker's PKI library, not available):
// a transform of an XML signature reference.
namespace Lantevan.CustomBazinga.Xml
{
    /// <summary>
    /// Преобразование ссылки подписи Xml.
    /// </summary>
    public sealed class XmlTransform
    {
        /// <param name="algorithm">URI алгоритма преобразования.</param>
        /// <param name="value">Параметр преобразования: выражение XPath, список префиксов исключительной
        /// канонизации или разметка (например, XSLT); может быть пустым.</param>
        public XmlTransform(string algorithm, string value)
        {
            Algorithm = algorithm;
            Value = value;
        }

        /// <summary>
        /// URI алгоритма преобразования.
        /// </summary>
        public string Algorithm { get; private set; }

        /// <summary>
        /// Параметр преобразования.
        /// </summary>
        public string Value { get; private set; }
    }
}
