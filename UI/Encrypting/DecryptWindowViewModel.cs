using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Cryptography;
using Lss.UI.Visualization.Certificates.Views;
using Lss.UI.Visualization.Documents.Views;

namespace Lss.UI.Visualization.Encrypting
{
    /// <summary>
    /// Модель представления окна расшифрования.
    /// </summary>
    public sealed class DecryptWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Создает модель представления окна расшифрования.
        /// </summary>
        /// <param name="decryptCertificate">Сертификат, которым расшифровывается документ.</param>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        /// <param name="certificateVerifier">Средство проверки сертификата.</param>
        public DecryptWindowViewModel(
            X509Certificate2 decryptCertificate,
            IOperationAccessor operationAccessor,
            ICertificateVerifier certificateVerifier)
            : base(operationAccessor)
        {
            certificateVerifier.AssertNotNull("certificateVerifier");

            CertificateInfo = CertificateValidity.Create(certificateVerifier, decryptCertificate, Headers.DecryptCertificate);
        }

        /// <summary>
        /// Сертификат для расшифрования.
        /// </summary>
        public CertificateInfoViewModel CertificateInfo { get; private set; }

        /// <summary>
        /// Расшифровываемый документ.
        /// </summary>
        public DocumentInfoViewModel DocumentInfo { get; set; }
    }
}
