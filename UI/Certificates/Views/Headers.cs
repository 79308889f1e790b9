/*
 * Constant header texts that the window view models give to certificate info models to label
 * signing, decryption and recipient certificates.
 */
namespace Lss.UI.Visualization.Certificates.Views
{
    /// <summary>
    /// Заголовки сведений о сертификате.
    /// </summary>
    public static class Headers
    {
        public const string SignCertificate = "Сертификат для подписи";

        public const string DecryptCertificate = "Сертификат для расшифрования";

        public const string RecipientCertificate = "Сертификат получателя";
    }
}
