// Stand-in for Lantevan.CustomBazinga.Pki.Crypt.CryptAcquireContextOptions (the maker's PKI
// library, not available): the CryptAcquireContext flag that Lss uses.
using System;

namespace Lantevan.CustomBazinga.Pki.Crypt
{
    /// <summary>
    /// Флаги получения контекста криптопровайдера.
    /// </summary>
    [Flags]
    public enum CryptAcquireContextOptions : uint
    {
        /// <summary>
        /// Контекст без контейнера ключей (хэширование, проверка).
        /// </summary>
        CRYPT_VERIFYCONTEXT = 0xF0000000
    }
}
