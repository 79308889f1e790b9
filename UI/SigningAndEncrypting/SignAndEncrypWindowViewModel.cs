using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Cryptography;
using Lss.UI.Visualization.Certificates.Views;
using Lss.UI.Visualization.Encrypting.Views;
using Lss.UI.Visualization.Signing;

namespace Lss.UI.Visualization.SigningAndEncrypting
{
    /// <summary>
    /// Модель представления окна подписания и шифрования: окно подписания и получатели.
    /// </summary>
    public sealed class SignAndEncrypWindowViewModel : SignWindowViewModel
    {
        private readonly ICertificateVerifier certificateVerifier;
        private CertificatesGridViewModel certificates;

        /// <param name="dialogCertificateSelector">Средство выбора другого сертификата для подписи.</param>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        /// <param name="certificateVerifier">Средство проверки сертификатов.</param>
        public SignAndEncrypWindowViewModel(
            IDialogCertificateSelector dialogCertificateSelector,
            IOperationAccessor operationAccessor,
            ICertificateVerifier certificateVerifier)
            : base(dialogCertificateSelector, operationAccessor, certificateVerifier)
        {
            this.certificateVerifier = certificateVerifier;
        }

        /// <summary>
        /// Сертификаты получателей; при присваивании проверяется их действительность.
        /// </summary>
        public CertificatesGridViewModel Certificates
        {
            get { return certificates; }
            set
            {
                certificates = value;
                if (certificates != null)
                {
                    certificates.Verify(certificateVerifier);
                }
            }
        }

        /// <summary>
        /// Сертификат для подписи; не null, его Certificate равен null, пока сертификат не выбран.
        /// </summary>
        public CertificateInfoViewModel SignCertificateInfo
        {
            get { return CertificateInfo; }
        }
    }
}
