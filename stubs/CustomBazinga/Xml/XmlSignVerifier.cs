// Stand-in for Lantevan.CustomBazinga.Xml.XmlSignVerifier (the maker's PKI library, not
// available): checks each ds:Signature of a document with
// System.Security.Cryptography.Xml.SignedXml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Nelibur.Sword.DataStructures;

namespace Lantevan.CustomBazinga.Xml
{
    /// <summary>
    /// Проверяет подписи Xml.
    /// </summary>
    public class XmlSignVerifier
    {
        /// <summary>
        /// Проверяет все подписи документа (сама подпись, без проверки сертификата).
        /// </summary>
        /// <param name="signedXml">Подписанный документ.</param>
        /// <returns>По результату на каждый элемент ds:Signature, в порядке документа.</returns>
        /// <exception cref="ArgumentNullException">Документ не задан.</exception>
        /// <exception cref="XmlException">Документ не является Xml.</exception>
        public List<XmlSignVerificationResult> CheckSignatures(byte[] signedXml)
        {
            if (signedXml == null)
            {
                throw new ArgumentNullException("signedXml");
            }

            var document = XmlDocuments.Load(signedXml);
            return document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)
                .Cast<XmlElement>()
                .Select(x => Check(document, x))
                .ToList();
        }

        private static XmlSignVerificationResult Check(XmlDocument document, XmlElement signature)
        {
            X509Certificate2 certificate = null;
            try
            {
                var signedXml = new SignedXml(document);
                signedXml.LoadXml(signature);
                certificate = GetCertificate(signedXml);

                var isVerified = certificate == null
                    ? signedXml.CheckSignature()
                    : signedXml.CheckSignature(certificate, true);
                var exception = isVerified
                    ? Option<Exception>.Empty
                    : new Option<Exception>(new CryptographicException("Подпись Xml не верна: подписанные данные или подпись изменены."));
                return new XmlSignVerificationResult(isVerified, exception, certificate);
            }
            catch (Exception ex)
            {
                return new XmlSignVerificationResult(false, new Option<Exception>(ex), certificate);
            }
        }

        private static X509Certificate2 GetCertificate(SignedXml signedXml)
        {
            var certificate = signedXml.KeyInfo.OfType<KeyInfoX509Data>()
                .SelectMany(x => x.Certificates == null ? Enumerable.Empty<X509Certificate>() : x.Certificates.Cast<X509Certificate>())
                .FirstOrDefault();
            return certificate == null ? null : new X509Certificate2(certificate);
        }
    }
}
