using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.UI.Visualization.Signing.Views;
using Lss.UI.Visualization.Certificates.Views;
using Lss.UI.Visualization.Documents.Views;

namespace Lss.UI.Visualization.DecryptAndVerify
{
    /// <summary>
    /// Модель представления окна расшифрования и проверки подписи.
    /// </summary>
    public sealed class DecryptAndVerifyWindowViewModel : ViewModelBase
    {
        private readonly ICertificateVerifier certificateVerifier;
        private CertificateInfoViewModel certificateInfo;

        /// <summary>
        /// Создает модель представления окна расшифрования и проверки подписи.
        /// </summary>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        /// <param name="certificateVerifier">Средство проверки сертификата для расшифрования.</param>
        public DecryptAndVerifyWindowViewModel(IOperationAccessor operationAccessor, ICertificateVerifier certificateVerifier)
            : base(operationAccessor)
        {
            certificateVerifier.AssertNotNull("certificateVerifier");
            this.certificateVerifier = certificateVerifier;

            Signs = new SignaturesGridViewModel();
        }

        /// <summary>
        /// Сертификат для расшифрования. При присваивании сертификат проверяется: он показывается
        /// действительным, только если действителен и по присвоенным сведениям, и по проверке.
        /// </summary>
        public CertificateInfoViewModel CertificateInfo
        {
            get { return certificateInfo; }
            set
            {
                certificateInfo = value == null
                    ? null
                    : new CertificateInfoViewModel(
                        value.Certificate,
                        value.IsValid && CertificateValidity.IsValid(certificateVerifier, value.Certificate),
                        value.Header);
            }
        }

        /// <summary>
        /// Расшифрованный документ.
        /// </summary>
        public DocumentInfoViewModel DocumentInfo { get; set; }

        /// <summary>
        /// Подписи документа и результаты их проверки.
        /// </summary>
        public SignaturesGridViewModel Signs { get; set; }
    }
}
