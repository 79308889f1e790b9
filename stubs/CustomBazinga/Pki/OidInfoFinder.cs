// Stand-in for Lantevan.CustomBazinga.Pki.OidInfoFinder (the maker's PKI library, not available):
// OID information for the GOST algorithms of the stand-in's provider.
using System;
using System.Security.Cryptography;

namespace Lantevan.CustomBazinga.Pki
{
    /// <summary>
    /// Сведения об OID алгоритмов.
    /// </summary>
    public static class OidInfoFinder
    {
        /// <summary>
        /// Возвращает OID хэша по умолчанию для алгоритма открытого ключа.
        /// </summary>
        /// <exception cref="CryptographicException">Алгоритм неизвестен.</exception>
        public static Oid GetDefaultHashOid(string publicKeyAlgorithmOid)
        {
            if (publicKeyAlgorithmOid != LantevanProvider.PublicKeyAlgorithmOid)
            {
                throw new CryptographicException(string.Format(
                    "Для алгоритма открытого ключа {0} не известен хэш по умолчанию.", publicKeyAlgorithmOid));
            }
            return new Oid(LantevanProvider.HashOid);
        }

        /// <summary>
        /// Возвращает ALG_ID алгоритма хэширования по его OID.
        /// </summary>
        /// <exception cref="CryptographicException">Алгоритм неизвестен.</exception>
        public static int GetHashAlgidByOid(string hashOid)
        {
            if (hashOid != LantevanProvider.HashOid)
            {
                throw new CryptographicException(string.Format("Алгоритм хэширования {0} не поддерживается.", hashOid));
            }
            return LantevanProvider.HashAlgId;
        }
    }
}
