using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Cryptography;
using Lss.UI.Visualization.Certificates.Views;

namespace Lss.UI.Visualization.Encrypting.Views
{
    /// <summary>
    /// Модель представления сертификатов получателей зашифрованного документа.
    /// </summary>
    public sealed class CertificatesGridViewModel
    {
        private readonly List<X509Certificate2> certificates;

        /// <summary>
        /// Создает модель представления сертификатов получателей. Пока модель окна не проверила
        /// их (<see cref="Verify" />), сертификаты показываются недействительными.
        /// </summary>
        /// <param name="certificates">Сертификаты получателей.</param>
        public CertificatesGridViewModel(List<X509Certificate2> certificates)
        {
            certificates.AssertNotNull("certificates");

            this.certificates = certificates;
            Certificates = certificates.ConvertAll(x => new CertificateInfoViewModel(x, false, Headers.RecipientCertificate));
        }

        /// <summary>
        /// Сертификаты получателей с их действительностью.
        /// </summary>
        public List<CertificateInfoViewModel> Certificates { get; private set; }

        /// <summary>
        /// Проверяет сертификаты получателей средством проверки, переданным модели окна.
        /// </summary>
        internal void Verify(ICertificateVerifier certificateVerifier)
        {
            Certificates = certificates.ConvertAll(x => CertificateValidity.Create(certificateVerifier, x, Headers.RecipientCertificate));
        }
    }
}
