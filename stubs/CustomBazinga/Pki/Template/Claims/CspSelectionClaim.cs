// Stand-in for Lantevan.CustomBazinga.Pki.Template.Claims.CspSelectionClaim (the maker's PKI
// library, not available): which provider, key slot and hash a request's key uses.
using System.Security.Cryptography;
using Lantevan.CustomBazinga.Pki.Template.Claims.Design;

namespace Lantevan.CustomBazinga.Pki.Template.Claims
{
    /// <summary>
    /// Требование к криптопровайдеру и ключу.
    /// </summary>
    public sealed class CspSelectionClaim : CertificateTemplateClaim
    {
        /// <summary>
        /// Закрытый ключ не экспортируется.
        /// </summary>
        public bool UseNonExportableKey { get; set; }

        /// <summary>
        /// Тип криптопровайдера.
        /// </summary>
        public int CspType { get; set; }

        /// <summary>
        /// Назначение ключа в контейнере. Тип - System.Security.Cryptography.KeyNumber: Lss пишет
        /// KeyNumber.Exchange в файле, где импортированы и System.Security.Cryptography, и
        /// Lantevan.CustomBazinga.Pki.Template, так что свой KeyNumber сделал бы имя неоднозначным.
        /// </summary>
        public KeyNumber KeyNumber { get; set; }

        /// <summary>
        /// ALG_ID алгоритма хэширования для подписи запроса.
        /// </summary>
        public int HashAlgorithm { get; set; }

        /// <summary>
        /// Размер ключа в битах; 0 - размер по умолчанию.
        /// </summary>
        public int KeySize { get; set; }

        /// <summary>
        /// Параметры контейнера: провайдер по умолчанию для типа <see cref="CspType"/>.
        /// </summary>
        /// <exception cref="CryptographicException">Провайдер такого типа не установлен.</exception>
        public CspParameters GetCspParameters(string containerName)
        {
            return new CspParameters(CspType, LantevanProvider.GetNameByType(CspType), containerName)
            {
                KeyNumber = (int)KeyNumber,
                Flags = UseNonExportableKey ? CspProviderFlags.UseNonExportableKey : CspProviderFlags.NoFlags
            };
        }
    }
}
