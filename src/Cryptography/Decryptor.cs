/*
 * Decrypts CMS enveloped data with a certificate found in the certificate store and checks that
 * certificate. Decrypt and GetDecryptCertificate both decode the envelope and choose the first
 * recipient whose identifier resolves to a stored certificate. Decrypt then decrypts with that
 * certificate and passes it to the verifier, while GetDecryptCertificate just returns it. The
 * store lookup is repeated for the chosen recipient rather than cached.
 */
using System;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Logic.Cryptography;

namespace Lantevan.Lss.Logic.Implementation.Cryptography
{
    /// <summary>
    ///     Выполняет расшифрование и проверку сертификата.
    /// </summary>
    public sealed class Decryptor : IDecryptor
    {
        private readonly ICertificateStore certificateStore;
        private readonly ICertificateVerifier certificateVerifier;

        /// <summary>
        ///     Конструктор.
        /// </summary>
        public Decryptor(ICertificateStore certificateStore, ICertificateVerifier certificateVerifier)
        {
            // Neither dependency is null-checked here, so a null one fails on first use.
            this.certificateStore = certificateStore;
            this.certificateVerifier = certificateVerifier;
        }

        /// <summary>
        ///     Выполняет расшифровку.
        /// </summary>
        /// <exception cref="ArgumentNullException">Входные параметры равны NULL.</exception>
        /// <exception cref="InvalidOperationException">
        ///     Возможные причины:
        ///     -не найден сертификат (в хранилищах), на котором можно произвести расшифрование;
        ///     -не удалось провалидировать сертификат.
        /// </exception>
        /// <exception cref="CryptographicException">Невалидные объекты в криптографии.</exception>
        public DecryptInfo Decrypt(byte[] encryptedData, bool verifyCertificate)
        {
            var decryptInfo = new DecryptInfo();

            var envelopedCms = new EnvelopedCms();
            // Decode throws CryptographicException for bytes that are not an enveloped CMS
            // message.
            envelopedCms.Decode(encryptedData);
            RecipientInfo recipientInfo = GetRecipientForDecryption(envelopedCms);
            // The matching certificate is supplied as an extra store so the decryption can reach
            // the recipient's key.
            envelopedCms.Decrypt(recipientInfo, new X509Certificate2Collection(FindCertificate(recipientInfo)));

            decryptInfo.DecryptCertificate = FindCertificate(recipientInfo);
            // Verification runs after decryption; if the verifier throws, the decrypted content is
            // never returned.
            VerifyCertificate(decryptInfo.DecryptCertificate, verifyCertificate);
            decryptInfo.DecryptedData = envelopedCms.ContentInfo.Content;

            return decryptInfo;
        }

        /// <summary>
        ///     Возвращает сертификат, необходимый для расшифрования.
        /// </summary>
        /// <exception cref="ArgumentNullException">Входные параметры равны NULL.</exception>
        /// <exception cref="InvalidOperationException">
        ///     Возможные причины:
        ///     -не найден сертификат (в хранилищах), на котором можно произвести расшифрование;
        ///     -не удалось провалидировать сертификат.
        /// </exception>
        public X509Certificate2 GetDecryptCertificate(byte[] encryptedData)
        {
            var envelopedCms = new EnvelopedCms();
            envelopedCms.Decode(encryptedData);
            RecipientInfo recipientInfo = GetRecipientForDecryption(envelopedCms);

            return FindCertificate(recipientInfo);
        }

        private X509Certificate2 FindCertificate(RecipientInfo recipientInfo)
        {
            return certificateStore.GetBySubjectIdentifier(recipientInfo.RecipientIdentifier);
        }

        private RecipientInfo GetRecipientForDecryption(EnvelopedCms envelopedCms)
        {
            var recipientInfos = envelopedCms.RecipientInfos.Cast<RecipientInfo>();
            // For example, with recipients A and B where only B's certificate is in the store, B
            // is chosen; among several matches, order in the message decides.
            RecipientInfo recipientInfo = recipientInfos.FirstOrDefault(x => HasCertificateInStore(x));
            if (recipientInfo == null)
            {
                throw new InvalidOperationException(
                    "Не найден сертифкат, на котором можно произвести расшифрование сообщения.");
            }
            return recipientInfo;
        }

        private bool HasCertificateInStore(RecipientInfo recipientInfo)
        {
            return FindCertificate(recipientInfo) != null;
        }

        private void VerifyCertificate(X509Certificate2 certificate, bool verifyCertificate)
        {
            // Without verification the verifier is still called, but with no flags; with
            // verification, expiry, time nesting and trust are checked.
            CertificateVerifyFlags flags = verifyCertificate
                ? CertificateVerifyFlags.Expired | CertificateVerifyFlags.TimeNested | CertificateVerifyFlags.Trusted
                : CertificateVerifyFlags.None;
            certificateVerifier.Verify(certificate, flags);
        }
    }
}
