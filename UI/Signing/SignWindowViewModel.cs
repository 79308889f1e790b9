using System.Security.Cryptography.X509Certificates;
using System.Windows.Input;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.UI.Visualization.Signing.Views;
using Lss.UI.Visualization.Certificates.Views;
using Lss.UI.Visualization.Documents.Views;

namespace Lss.UI.Visualization.Signing
{
    /// <summary>
    /// Модель представления окна подписания.
    /// </summary>
    public class SignWindowViewModel : ViewModelBase
    {
        private readonly IDialogCertificateSelector dialogCertificateSelector;
        private readonly ICertificateVerifier certificateVerifier;
        private CertificateInfoViewModel certificateInfo;

        /// <summary>
        /// Создает модель представления окна подписания. Сертификат не выбран, подписей нет.
        /// </summary>
        /// <param name="dialogCertificateSelector">Средство выбора другого сертификата.</param>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        /// <param name="certificateVerifier">Средство проверки сертификата.</param>
        public SignWindowViewModel(
            IDialogCertificateSelector dialogCertificateSelector,
            IOperationAccessor operationAccessor,
            ICertificateVerifier certificateVerifier)
            : base(operationAccessor)
        {
            dialogCertificateSelector.AssertNotNull("dialogCertificateSelector");
            certificateVerifier.AssertNotNull("certificateVerifier");

            this.dialogCertificateSelector = dialogCertificateSelector;
            this.certificateVerifier = certificateVerifier;

            Title = "Подписание документа";
            Signatures = new SignaturesGridViewModel();
            certificateInfo = new CertificateInfoViewModel(null, false, Headers.SignCertificate);
            SelectCertificateCommand = new RelayCommand(SelectCertificate);
        }

        /// <summary>
        /// Команда выбора другого сертификата для подписи.
        /// </summary>
        public ICommand SelectCertificateCommand { get; private set; }

        /// <summary>
        /// Заголовок окна.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Подписываемый документ.
        /// </summary>
        public DocumentInfoViewModel DocumentInfo { get; set; }

        /// <summary>
        /// Имеющиеся подписи документа; не null.
        /// </summary>
        public SignaturesGridViewModel Signatures { get; set; }

        /// <summary>
        /// Сертификат для подписи; не null, его Certificate равен null, пока сертификат не выбран.
        /// </summary>
        public CertificateInfoViewModel CertificateInfo
        {
            get { return certificateInfo; }
            private set
            {
                certificateInfo = value;
                OnPropertyChanged("CertificateInfo");
            }
        }

        /// <summary>
        /// Задает сертификат для подписи.
        /// </summary>
        /// <param name="certificate">Сертификат; null - сертификат не выбран.</param>
        public void SetSignCertificate(X509Certificate2 certificate)
        {
            CertificateInfo = CertificateValidity.Create(certificateVerifier, certificate, Headers.SignCertificate);
        }

        private void SelectCertificate()
        {
            var certificate = dialogCertificateSelector.SelectCertificate(true, CertificateValidity.Flags);

            // A cancelled selection (null) keeps the current certificate.
            if (certificate != null)
            {
                SetSignCertificate(certificate);
            }
        }

        protected override bool CanAccept()
        {
            // Signing is confirmed only once there is a certificate to sign with.
            return CertificateInfo.Certificate != null;
        }
    }
}
