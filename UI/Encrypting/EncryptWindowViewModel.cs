using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Cryptography;
using Lss.UI.Visualization.Documents.Views;
using Lss.UI.Visualization.Encrypting.Views;

namespace Lss.UI.Visualization.Encrypting
{
    /// <summary>
    /// Модель представления окна шифрования.
    /// </summary>
    public sealed class EncryptWindowViewModel : ViewModelBase
    {
        private readonly ICertificateVerifier certificateVerifier;
        private CertificatesGridViewModel certificates;

        /// <summary>
        /// Создает модель представления окна шифрования.
        /// </summary>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        /// <param name="certificateVerifier">Средство проверки сертификатов получателей.</param>
        public EncryptWindowViewModel(IOperationAccessor operationAccessor, ICertificateVerifier certificateVerifier)
            : base(operationAccessor)
        {
            certificateVerifier.AssertNotNull("certificateVerifier");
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
        /// Шифруемый документ.
        /// </summary>
        public DocumentInfoViewModel DocumentInfo { get; set; }
    }
}
