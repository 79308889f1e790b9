// Stand-in for Lantevan.CustomBazinga.Pki.Crypt.KeyContainerProvider (the maker's PKI library, not
// available): makes GOST R 34.10-2001 key pairs with BouncyCastle and keeps each in a file named
// after its container, in place of a CryptoAPI key container.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Lantevan.CustomBazinga.Pki.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Lantevan.CustomBazinga.Pki.Crypt
{
    /// <summary>
    /// Создает контейнеры ключей.
    /// </summary>
    public static class KeyContainerProvider
    {
        private const string PinEncryptionAlgorithm = "PBEwithSHA-1and3-keyTripleDES-CBC";
        private const int PinIterationCount = 2048;

        /// <summary>
        /// Создает контейнер с новой парой ключей ГОСТ Р 34.10-2001 (параметры CryptoPro-A).
        /// </summary>
        /// <param name="cspParameters">Провайдер и имя контейнера.</param>
        /// <param name="keySize">Размер ключа: 0 (по умолчанию) или 512.</param>
        /// <param name="pin">ПИН-код контейнера; без него закрытый ключ хранится открыто.</param>
        /// <exception cref="ArgumentNullException">Параметры не заданы.</exception>
        /// <exception cref="ArgumentException">Не задано имя контейнера.</exception>
        /// <exception cref="CryptographicException">Провайдер не установлен, размер ключа не поддерживается или контейнер уже есть.</exception>
        public static KeyContainer Create(CspParameters cspParameters, int keySize, string pin)
        {
            if (cspParameters == null)
            {
                throw new ArgumentNullException("cspParameters");
            }
            if (string.IsNullOrEmpty(cspParameters.KeyContainerName))
            {
                throw new ArgumentException("Не задано имя контейнера ключей.", "cspParameters");
            }
            LantevanProvider.Check(cspParameters.ProviderName, cspParameters.ProviderType);
            if (keySize != 0 && keySize != LantevanProvider.KeySize)
            {
                throw new CryptographicException(string.Format(
                    "Размер ключа {0} не поддерживается: ключ ГОСТ Р 34.10-2001 имеет размер {1}.", keySize, LantevanProvider.KeySize));
            }

            var path = GetContainerPath(cspParameters.KeyContainerName);
            if (File.Exists(path))
            {
                throw new CryptographicException(string.Format("Контейнер ключей \"{0}\" уже существует.", cspParameters.KeyContainerName));
            }

            var random = new SecureRandom();
            var generator = new ECKeyPairGenerator("ECGOST3410");
            generator.Init(new ECKeyGenerationParameters(CryptoProObjectIdentifiers.GostR3410x2001CryptoProA, random));
            var keyPair = generator.GenerateKeyPair();
            var publicKeyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyPair.Public);

            var values = new Dictionary<string, string>
            {
                { "PublicKey", Convert.ToBase64String(publicKeyInfo.GetDerEncoded()) }
            };
            if (pin == null)
            {
                values.Add("PrivateKey", Convert.ToBase64String(
                    PrivateKeyInfoFactory.CreatePrivateKeyInfo(keyPair.Private).GetDerEncoded()));
            }
            else
            {
                var salt = new byte[16];
                random.NextBytes(salt);
                values.Add("EncryptedPrivateKey", Convert.ToBase64String(
                    EncryptedPrivateKeyInfoFactory.CreateEncryptedPrivateKeyInfo(
                        PinEncryptionAlgorithm, pin.ToCharArray(), salt, PinIterationCount, keyPair.Private).GetDerEncoded()));
            }

            try
            {
                LocalStorage.Write(path, values, false);
            }
            catch (IOException ex)
            {
                throw new CryptographicException(string.Format(
                    "Не удалось сохранить контейнер ключей \"{0}\".", cspParameters.KeyContainerName), ex);
            }

            var containerParameters = new CspParameters(cspParameters.ProviderType, cspParameters.ProviderName, cspParameters.KeyContainerName)
            {
                KeyNumber = cspParameters.KeyNumber,
                Flags = cspParameters.Flags
            };
            return new KeyContainer(containerParameters, keyPair, publicKeyInfo);
        }

        /// <summary>
        /// Путь к файлу контейнера.
        /// </summary>
        internal static string GetContainerPath(string containerName)
        {
            return Path.Combine(LocalStorage.GetFolder("Containers"), LocalStorage.ToFileName(containerName) + ".key");
        }

        /// <summary>
        /// Читает открытый ключ контейнера.
        /// </summary>
        /// <exception cref="CryptographicException">Контейнер не найден.</exception>
        internal static SubjectPublicKeyInfo ReadPublicKey(string containerName)
        {
            var path = string.IsNullOrEmpty(containerName) ? null : GetContainerPath(containerName);
            if (path == null || !File.Exists(path))
            {
                throw new CryptographicException(string.Format("Контейнер ключей \"{0}\" не найден.", containerName));
            }
            var values = LocalStorage.Read(path);
            return SubjectPublicKeyInfo.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(values["PublicKey"])));
        }
    }
}
