using System.Security.Cryptography.X509Certificates;
using System.Windows.Input;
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
    public sealed class DecryptWindowViewModel
    {
        private readonly IOperationAccessor operationAccessor;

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
        {
            operationAccessor.AssertNotNull("operationAccessor");
            certificateVerifier.AssertNotNull("certificateVerifier");

            this.operationAccessor = operationAccessor;

            CertificateInfo = CertificateValidity.Create(certificateVerifier, decryptCertificate, Headers.DecryptCertificate);
            AcceptCommand = new RelayCommand(() => this.operationAccessor.DialogResult = true);
            CancelCommand = new RelayCommand(() => this.operationAccessor.DialogResult = false);
        }

        public ICommand AcceptCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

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
