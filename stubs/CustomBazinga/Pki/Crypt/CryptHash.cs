// Stand-in for Lantevan.CustomBazinga.Pki.Crypt.CryptHash (the maker's PKI library, not
// available): GOST R 34.11-94 hashing by BouncyCastle in place of the CryptoAPI provider.
using System;
using System.Security.Cryptography;
using Lantevan.CustomBazinga.Pki.SafeHandles;
using Org.BouncyCastle.Crypto.Digests;

namespace Lantevan.CustomBazinga.Pki.Crypt
{
    /// <summary>
    /// Хэширование средствами криптопровайдера.
    /// </summary>
    public static class CryptHash
    {
        /// <summary>
        /// Вычисляет хэш данных.
        /// </summary>
        /// <param name="provider">Контекст криптопровайдера.</param>
        /// <param name="hashOid">OID алгоритма хэширования (поддерживается ГОСТ Р 34.11-94).</param>
        /// <param name="data">Данные.</param>
        /// <returns>Хэш.</returns>
        /// <exception cref="ArgumentNullException">Параметр не задан.</exception>
        /// <exception cref="ObjectDisposedException">Контекст закрыт.</exception>
        /// <exception cref="CryptographicException">Алгоритм не поддерживается.</exception>
        public static byte[] Compute(SafeCryptProviderHandle provider, string hashOid, byte[] data)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (provider.IsClosed)
            {
                throw new ObjectDisposedException("provider");
            }
            if (hashOid != LantevanProvider.HashOid)
            {
                throw new CryptographicException(string.Format(
                    "Алгоритм хэширования {0} не поддерживается криптопровайдером \"{1}\".", hashOid, provider.ProviderName));
            }

            var digest = new Gost3411Digest();
            digest.BlockUpdate(data, 0, data.Length);
            var hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return hash;
        }
    }
}
