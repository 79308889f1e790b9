using System.Collections.Generic;
using Lantevan.Lss.Logic.CryptoProviders;
using Lantevan.Lss.Logic.Documents;

namespace Lantevan.Lss.Logic.Implementation.Documents
{
    /// <summary>
    /// A request document has no payload of its own, only the inputs for a certificate request.
    /// </summary>
    public sealed class CertificateRequestDocument : Document, ICertificateRequestInitialData
    {
        /// <summary>
        ///     Конструктор.
        /// </summary>
        public CertificateRequestDocument(string requestId)
            : base(requestId)
        {
        }

        /// <summary>
        ///     Имя держателя сертификата.
        /// </summary>
        public string CommonName { get; set; }

        /// <summary>
        ///     Имя контейнера закрытого ключа.
        /// </summary>
        public IPrivateKeyContainerName PrivateKeyContainerName { get; set; }

        /// <summary>
        ///     используемый crypto provider для создания сертификата.
        /// </summary>
        public ICryptoProvider CryptoProvider { get; set; }

        /// <summary>
        ///     Расширенное использование ключа.
        /// </summary>
        public List<string> ExtendedKeyUsages { get; set; }

        /// <summary>
        /// Доверенное имя сайта.
        /// <remarks>Используется для секции ServerRequestDocument.SubjectAlternativeNames</remarks>
        /// </summary>
        public string SiteName { get; set; }

        /// <summary>
        ///     Данные о держателе сертификата.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        ///     Данные о держателе сертификата, уже готовые для отображения в UI.
        /// </summary>
        public string SubjectForUI { get; set; }

        /// <summary>
        ///     Не поддерживается для запроса сертификата.
        /// </summary>
        public override byte[] GetRawData()
        {
            // Callers must not treat this document as generic raw data, because this method always
            // throws.
            throw new System.NotSupportedException();
        }
    }
}
