using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Lantevan.Lss.UI.Visualization.Signing.Views
{
    /// <summary>
    /// Модель представления одной подписи и ее соподписей.
    /// </summary>
    public sealed class SignatureRowViewModel
    {
        /// <summary>
        /// Сертификат подписавшего.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Имя владельца сертификата.
        /// </summary>
        public string CertCommonName { get; set; }

        /// <summary>
        /// Действителен ли сертификат подписавшего.
        /// </summary>
        public bool IsCertValid { get; set; }

        /// <summary>
        /// Верна ли подпись (с учетом действительности сертификата).
        /// </summary>
        public bool IsSignValid { get; set; }

        /// <summary>
        /// Соподписи.
        /// </summary>
        public List<SignatureRowViewModel> CoSignatures { get; set; }
    }
}
