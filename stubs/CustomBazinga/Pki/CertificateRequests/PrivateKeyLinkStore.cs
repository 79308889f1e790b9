// Stand-in for Lantevan.CustomBazinga.Pki.CertificateRequests.PrivateKeyLinkStore (the maker's PKI
// library, not available): remembers which key container holds a saved request's key, one small
// file per request under the user's local application data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Lantevan.CustomBazinga.Pki.CertificateRequests
{
    /// <summary>
    /// Хранилище связей "запрос - контейнер закрытого ключа".
    /// </summary>
    public sealed class PrivateKeyLinkStore
    {
        private readonly string folder;

        public PrivateKeyLinkStore(StoreLocation storeLocation)
        {
            folder = LocalStorage.GetFolder("PrivateKeyLinks", storeLocation.ToString());
        }

        /// <summary>
        /// Запоминает контейнер, в котором лежит ключ запроса.
        /// </summary>
        /// <exception cref="ArgumentNullException">Параметр не задан.</exception>
        /// <exception cref="ArgumentException">Запрос подписан не ключом этого подписчика.</exception>
        public void Add(Pkcs10CertificateRequest request, SignerProvider signer)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (signer == null)
            {
                throw new ArgumentNullException("signer");
            }

            var keyContainer = signer.KeyContainer;
            if (!PublicKeys.AreSame(request.PublicKeyInfo, keyContainer.PublicKeyInfo))
            {
                throw new ArgumentException("Ключ запроса не принадлежит контейнеру подписчика.", "request");
            }

            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("PublicKey", Convert.ToBase64String(request.PublicKeyInfo.GetDerEncoded()))
            };
            values.AddRange(LocalStorage.FromCspParameters(keyContainer.CspParameters));
            LocalStorage.Write(GetPath(request.PublicKeyInfo), values, true);
        }

        /// <summary>
        /// Находит контейнер закрытого ключа для сертификата, выпущенного по сохраненному запросу.
        /// </summary>
        /// <exception cref="ArgumentNullException">Сертификат не задан.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Нет запроса с открытым ключом сертификата.</exception>
        public CspParameters FindBy(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            var publicKeyInfo = PublicKeys.FromCertificate(certificate);
            var path = GetPath(publicKeyInfo);
            if (File.Exists(path))
            {
                var values = LocalStorage.Read(path);
                var savedKey = SubjectPublicKeyInfo.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(values["PublicKey"])));
                if (PublicKeys.AreSame(savedKey, publicKeyInfo))
                {
                    return LocalStorage.ToCspParameters(values);
                }
            }

            throw new ArgumentOutOfRangeException("certificate", "Не найден запрос с открытым ключом сертификата.");
        }

        /// <summary>
        /// Удаляет связь для сертификата, если она есть.
        /// </summary>
        /// <exception cref="ArgumentNullException">Сертификат не задан.</exception>
        public void RemoveBy(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            var path = GetPath(PublicKeys.FromCertificate(certificate));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private string GetPath(SubjectPublicKeyInfo publicKeyInfo)
        {
            return Path.Combine(folder, PublicKeys.GetKeyId(publicKeyInfo) + ".link");
        }
    }
}
