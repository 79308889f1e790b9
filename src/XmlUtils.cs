using System;
using System.Text;
using System.Xml.Linq;
using Lantevan.Lss.Common.Extensions;
using Nelibur.Sword.Extensions;

namespace Lantevan.Lss.Logic.Implementation
{
    /// <summary>
    /// Утилиты для выполнения операций с Xml документами.
    /// </summary>
    public static class XmlUtils
    {
        const string EmptyXmlErrorMessage = "Xml документ не должен быть пустым.";
        static readonly string DefaultEncoding = Encoding.UTF8.WebName;
        const string InvalidXmlErrorMessage = "Переданный документ не является корректным Xml документом";

        /// <summary>
        /// Конвертация Xml документа в массив байтов.
        /// <para>Кодировка берется из заголовка документа, если таковая не найдена, то будет использоваться кодировка UTF8. </para>
        /// </summary>
        /// <param name="xml">Документ.</param>
        /// <returns>Массив байтов документа.</returns>
        /// <exception cref="InvalidOperationException">Если переданный документ не является корректным Xml документом.</exception>
        public static byte[] ConvertToBytes(string xml)
        {
            XDocument document = ValidateAndParseXml(xml);

			// With no XML declaration the encoding falls back to UTF-8. Otherwise the name in the
			// declaration is passed to Encoding.GetEncoding.
			string encoding = document.Declaration
				.ToOption()
				.Map(x => x.Encoding)
				.MapOnEmpty(() => DefaultEncoding)
				.Value;
			return Encoding.GetEncoding(encoding).GetBytes(xml);
        }

        static XDocument ValidateAndParseXml(string xml)
        {
            xml.AssertNotNullOrWhiteSpace(EmptyXmlErrorMessage);
            try
            {
                return XDocument.Parse(xml);
            }
            catch (Exception ex)
            {
                // Parse errors are wrapped so callers only need to handle
                // InvalidOperationException.
                throw new InvalidOperationException(InvalidXmlErrorMessage, ex);
            }
        }
    }
}
