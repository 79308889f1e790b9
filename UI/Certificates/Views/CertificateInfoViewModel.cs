using System.Security.Cryptography.X509Certificates;

namespace Lss.UI.Visualization.Certificates.Views
{
    /// <summary>
    /// Модель представления сертификата, которым выполняется операция.
    /// </summary>
    public sealed class CertificateInfoViewModel
    {
        /// <summary>
        /// Создает модель представления сертификата.
        /// </summary>
        /// <param name="certificate">Сертификат; null, если сертификат не выбран.</param>
        /// <param name="isValid">Действителен ли сертификат.</param>
        /// <param name="header">Заголовок (см. <see cref="Headers" />).</param>
        public CertificateInfoViewModel(X509Certificate2 certificate, bool isValid, string header)
        {
            Certificate = certificate;
            IsValid = isValid;
            Header = header;
        }

        /// <summary>
        /// Сертификат; null, если сертификат не выбран.
        /// </summary>
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>
        /// Имя владельца сертификата.
        /// </summary>
        public string CommonName
        {
            get { return Certificate == null ? null : Certificate.GetNameInfo(X509NameType.SimpleName, false); }
        }

        /// <summary>
        /// Заголовок.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Действителен ли сертификат.
        /// </summary>
        public bool IsValid { get; private set; }
    }
}
