// Stand-in for Lantevan.CustomBazinga.Pki.OidInfoEnumerator (the maker's PKI library, not
// available): the algorithms of the stand-in's one provider.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Lantevan.CustomBazinga.Pki
{
    /// <summary>
    /// Перечисляет алгоритмы криптопровайдера.
    /// </summary>
    public static class OidInfoEnumerator
    {
        /// <summary>
        /// Возвращает OID алгоритмов открытого ключа, которые поддерживает провайдер.
        /// </summary>
        /// <exception cref="ArgumentNullException">Параметр не задан.</exception>
        /// <exception cref="CryptographicException">Провайдер не установлен.</exception>
        public static IEnumerable<string> GetSupportedPubKeyAlgorithms(CspParameters cspParameters)
        {
            if (cspParameters == null)
            {
                throw new ArgumentNullException("cspParameters");
            }

            LantevanProvider.Check(cspParameters.ProviderName, cspParameters.ProviderType);
            return new[] { LantevanProvider.PublicKeyAlgorithmOid };
        }
    }
}
