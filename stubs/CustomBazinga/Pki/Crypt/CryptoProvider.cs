// Stand-in for Lantevan.CustomBazinga.Pki.Crypt.CryptoProvider (the maker's PKI library, not
// available): enumerates and opens the stand-in's one software provider instead of CryptoAPI ones.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Lantevan.CustomBazinga.Pki.SafeHandles;

namespace Lantevan.CustomBazinga.Pki.Crypt
{
    /// <summary>
    /// Криптопровайдеры системы.
    /// </summary>
    public static class CryptoProvider
    {
        /// <summary>
        /// Перечисляет установленные криптопровайдеры.
        /// </summary>
        public static List<CspParameters> Enum()
        {
            return new List<CspParameters> { new CspParameters(LantevanProvider.Type, LantevanProvider.Name) };
        }

        /// <summary>
        /// Получает контекст криптопровайдера.
        /// </summary>
        /// <param name="container">Имя контейнера ключей; не нужно с CRYPT_VERIFYCONTEXT.</param>
        /// <param name="providerName">Имя провайдера.</param>
        /// <param name="providerType">Тип провайдера.</param>
        /// <param name="options">Флаги.</param>
        /// <exception cref="CryptographicException">Провайдер не установлен или контейнер не найден.</exception>
        public static SafeCryptProviderHandle CryptAcquireContext(
            string container, string providerName, int providerType, CryptAcquireContextOptions options)
        {
            LantevanProvider.Check(providerName, providerType);

            if ((options & CryptAcquireContextOptions.CRYPT_VERIFYCONTEXT) != CryptAcquireContextOptions.CRYPT_VERIFYCONTEXT)
            {
                if (string.IsNullOrEmpty(container) || !File.Exists(KeyContainerProvider.GetContainerPath(container)))
                {
                    throw new CryptographicException(string.Format("Контейнер ключей \"{0}\" не найден.", container));
                }
            }

            return new SafeCryptProviderHandle(providerName, providerType, container);
        }
    }
}
