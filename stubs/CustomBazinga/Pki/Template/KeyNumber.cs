// Stand-in for Lantevan.CustomBazinga.Pki.Template.KeyNumber (the maker's PKI library, not
// available): the CryptoAPI key slot (AT_KEYEXCHANGE, AT_SIGNATURE).
namespace Lantevan.CustomBazinga.Pki.Template
{
    /// <summary>
    /// Назначение ключа в контейнере.
    /// </summary>
    public enum KeyNumber
    {
        /// <summary>
        /// Ключ обмена (AT_KEYEXCHANGE).
        /// </summary>
        Exchange = 1,

        /// <summary>
        /// Ключ подписи (AT_SIGNATURE).
        /// </summary>
        Signature = 2
    }
}
