// Stand-in for Lantevan.CustomBazinga.Pki.CertificateRequests.SignerProvider (the maker's PKI
// library, not available): signs a CertificationRequestInfo into a PKCS#10 request with the
// container's GOST R 34.10-2001 key (GOST R 34.11-94 hash) through BouncyCastle.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Lantevan.CustomBazinga.Pki.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;

namespace Lantevan.CustomBazinga.Pki.CertificateRequests
{
    /// <summary>
    /// Подписывает запрос на сертификат ключом контейнера.
    /// </summary>
    public sealed class SignerProvider : IDisposable
    {
        private const string SignatureAlgorithm = "GOST3411WITHECGOST3410";

        private KeyContainer keyContainer;

        /// <summary>
        /// Создает подписчика.
        /// </summary>
        /// <param name="keyContainer">Контейнер с ключом подписи.</param>
        /// <param name="hashAlgId">ALG_ID хэша (поддерживается ГОСТ Р 34.11-94).</param>
        /// <exception cref="ArgumentNullException">Контейнер не задан.</exception>
        /// <exception cref="CryptographicException">Алгоритм хэширования не поддерживается.</exception>
        public SignerProvider(KeyContainer keyContainer, int hashAlgId)
        {
            if (keyContainer == null)
            {
                throw new ArgumentNullException("keyContainer");
            }
            if (hashAlgId != LantevanProvider.HashAlgId)
            {
                throw new CryptographicException(string.Format("Алгоритм хэширования 0x{0:X} не поддерживается.", hashAlgId));
            }

            this.keyContainer = keyContainer;
            PublicKey = PublicKeys.ToPublicKey(keyContainer.PublicKeyInfo);
        }

        /// <summary>
        /// Открытый ключ контейнера.
        /// </summary>
        public PublicKey PublicKey { get; private set; }

        /// <summary>
        /// Контейнер ключа.
        /// </summary>
        internal KeyContainer KeyContainer
        {
            get { return GetKeyContainer(); }
        }

        /// <summary>
        /// Подписывает тело запроса и кодирует запрос PKCS#10.
        /// </summary>
        /// <param name="requestInfo">DER CertificationRequestInfo с открытым ключом этого контейнера.</param>
        /// <returns>DER PKCS#10.</returns>
        /// <exception cref="ArgumentException">В запросе другой ключ.</exception>
        public byte[] SignAndEncode(byte[] requestInfo)
        {
            if (requestInfo == null)
            {
                throw new ArgumentNullException("requestInfo");
            }
            var container = GetKeyContainer();

            var info = CertificationRequestInfo.GetInstance(Asn1Object.FromByteArray(requestInfo));
            if (!PublicKeys.AreSame(info.SubjectPublicKeyInfo, container.PublicKeyInfo))
            {
                throw new ArgumentException("Открытый ключ запроса не совпадает с ключом контейнера.", "requestInfo");
            }

            var signatureFactory = new Asn1SignatureFactory(SignatureAlgorithm, container.KeyPair.Private);
            var calculator = signatureFactory.CreateCalculator();
            var data = info.GetDerEncoded();
            using (var stream = calculator.Stream)
            {
                stream.Write(data, 0, data.Length);
            }
            var signature = ((IBlockResult)calculator.GetResult()).Collect();

            var request = new CertificationRequest(
                info, (AlgorithmIdentifier)signatureFactory.AlgorithmDetails, new DerBitString(signature));
            return request.GetDerEncoded();
        }

        public void Dispose()
        {
            keyContainer = null;
        }

        private KeyContainer GetKeyContainer()
        {
            if (keyContainer == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            return keyContainer;
        }
    }
}
