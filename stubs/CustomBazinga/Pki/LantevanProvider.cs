// Stand-in for Lantevan.CustomBazinga (the maker's PKI library, not available): the one software
// CryptoAPI provider the stand-in offers in place of the GOST provider Linux lacks.
using System;
using System.Security.Cryptography;

namespace Lantevan.CustomBazinga.Pki
{
    /// <summary>
    /// Программный провайдер "Lantevan Cryptographic Service Provider": ключи ГОСТ Р 34.10-2001 и
    /// хэш ГОСТ Р 34.11-94, вычисляемые BouncyCastle.
    /// </summary>
    internal static class LantevanProvider
    {
        public const string Name = "Lantevan Cryptographic Service Provider";
        public const int Type = 75;

        /// <summary>ГОСТ Р 34.10-2001, открытый ключ.</summary>
        public const string PublicKeyAlgorithmOid = "1.2.643.2.2.19";

        /// <summary>ГОСТ Р 34.11-94.</summary>
        public const string HashOid = "1.2.643.2.2.9";

        /// <summary>ALG_ID хэша ГОСТ Р 34.11-94 (CALG_GR3411).</summary>
        public const int HashAlgId = 0x801E;

        /// <summary>
        /// Размер открытого ключа ГОСТ Р 34.10-2001 в битах.
        /// </summary>
        public const int KeySize = 512;

        /// <summary>
        /// Проверяет, что провайдер с таким именем и типом есть.
        /// </summary>
        /// <exception cref="CryptographicException">Провайдер не найден.</exception>
        public static void Check(string providerName, int providerType)
        {
            if (!string.Equals(providerName, Name, StringComparison.OrdinalIgnoreCase) || providerType != Type)
            {
                throw new CryptographicException(string.Format(
                    "Криптопровайдер \"{0}\" типа {1} не установлен.", providerName, providerType));
            }
        }

        /// <summary>
        /// Имя провайдера по умолчанию для типа.
        /// </summary>
        /// <exception cref="CryptographicException">Нет провайдера такого типа.</exception>
        public static string GetNameByType(int providerType)
        {
            if (providerType != Type)
            {
                throw new CryptographicException(string.Format(
                    "Криптопровайдер типа {0} не установлен.", providerType));
            }
            return Name;
        }
    }
}
