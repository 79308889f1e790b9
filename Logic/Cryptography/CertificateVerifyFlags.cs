using System;

namespace Lantevan.Lss.Logic.Cryptography
{
    /// <summary>
    /// Проверки сертификата.
    /// </summary>
    [Flags]
    public enum CertificateVerifyFlags
    {
        None = 0,

        /// <summary>
        /// Построение цепочки до доверенного корня.
        /// </summary>
        Chain = 1,

        /// <summary>
        /// Срок действия.
        /// </summary>
        Time = 2,

        /// <summary>
        /// Отзыв.
        /// </summary>
        Revocation = 4,

        Trusted = Chain,
        CheckSignatures = Chain,
        Expired = Time,
        TimeNested = Time,
        CheckValidityTime = Time,
        CheckExpirationDate = Time,
        CheckCertificateRevocation = Revocation,
        AccountForRevocation = Revocation,
        StandardChecks = Chain | Time
    }
}
