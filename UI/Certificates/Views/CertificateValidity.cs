using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Logic.Cryptography;

namespace Lss.UI.Visualization.Certificates.Views
{
    /// <summary>
    /// Проверка действительности сертификата для отображения в окнах.
    /// </summary>
    internal static class CertificateValidity
    {
        /// <summary>
        /// Проверки, по которым окна показывают действительность сертификата и отбирают
        /// сертификаты для выбора: цепочка до доверенного корня и срок действия.
        /// </summary>
        internal const CertificateVerifyFlags Flags = CertificateVerifyFlags.StandardChecks;

        /// <summary>
        /// Создает модель представления сертификата, проверив его действительность.
        /// </summary>
        internal static CertificateInfoViewModel Create(ICertificateVerifier verifier, X509Certificate2 certificate, string header)
        {
            return new CertificateInfoViewModel(certificate, IsValid(verifier, certificate), header);
        }

        /// <summary>
        /// Возвращает, действителен ли сертификат; отсутствующий сертификат недействителен.
        /// </summary>
        internal static bool IsValid(ICertificateVerifier verifier, X509Certificate2 certificate)
        {
            // The verifier is not asked about a missing certificate: a chain check of null throws.
            return (certificate != null) && verifier.IsVerified(certificate, Flags);
        }
    }
}
