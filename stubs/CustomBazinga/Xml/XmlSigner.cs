// Stand-in for Lantevan.CustomBazinga.Xml.XmlSigner (the maker's PKI library, not available):
// signs XML with System.Security.Cryptography.Xml.SignedXml. Only RSA keys: the GOST provider the
// real library drives is not there for SignedXml.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Lantevan.CustomBazinga.Xml
{
    /// <summary>
    /// Подписывает документы Xml.
    /// </summary>
    public class XmlSigner
    {
        /// <summary>
        /// Подписывает документ: подпись (enveloped) помещается в элемент по SignatureLocationPath.
        /// </summary>
        /// <returns>Подписанный документ.</returns>
        /// <exception cref="ArgumentNullException">Не задан параметр, документ или сертификат.</exception>
        /// <exception cref="InvalidOperationException">Элемент для подписи не найден.</exception>
        /// <exception cref="NotSupportedException">Ключ сертификата не RSA.</exception>
        /// <exception cref="CryptographicException">Нет закрытого ключа или алгоритм не поддерживается.</exception>
        public byte[] Sign(XmlSignInfo signInfo)
        {
            if (signInfo == null)
            {
                throw new ArgumentNullException("signInfo");
            }
            if (signInfo.Xml == null)
            {
                throw new ArgumentNullException("signInfo.Xml");
            }
            if (signInfo.Certificate == null)
            {
                throw new ArgumentNullException("signInfo.Certificate");
            }

            var document = XmlDocuments.Load(signInfo.Xml);
            var location = FindLocation(document, signInfo.SignatureLocationPath);

            var signedXml = new SignedXml(document) { SigningKey = GetSigningKey(signInfo.Certificate) };
            signedXml.Signature.Id = string.IsNullOrEmpty(signInfo.SignatureId) ? null : signInfo.SignatureId;
            signedXml.SignedInfo.SignatureMethod = signInfo.SignatureMethod;
            if (!string.IsNullOrEmpty(signInfo.CanonicalizationMethod))
            {
                signedXml.SignedInfo.CanonicalizationMethod = signInfo.CanonicalizationMethod;
            }

            foreach (var xmlReference in signInfo.References)
            {
                signedXml.AddReference(CreateReference(xmlReference));
            }

            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(signInfo.Certificate));
            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();
            location.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return XmlDocuments.Save(document);
        }

        private static AsymmetricAlgorithm GetSigningKey(X509Certificate2 certificate)
        {
            if (XmlAlgorithmFinder.GetSignatureAlgorithm(certificate) != SignedXml.XmlDsigRSASHA256Url)
            {
                throw new NotSupportedException("Подпись Xml поддерживается только ключом RSA.");
            }

            var key = certificate.GetRSAPrivateKey();
            if (key == null)
            {
                throw new CryptographicException("У сертификата нет закрытого ключа.");
            }
            return key;
        }

        private static XmlElement FindLocation(XmlDocument document, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return document.DocumentElement;
            }

            var node = document.SelectSingleNode(path, CreateNamespaceManager(document));
            if (node is XmlDocument)
            {
                return document.DocumentElement;
            }
            var element = node as XmlElement;
            if (element == null)
            {
                throw new InvalidOperationException(string.Format("В документе нет элемента \"{0}\" для подписи.", path));
            }
            return element;
        }

        /// <summary>
        /// Префиксы документа (первое объявление каждого) и ds, чтобы их можно было писать в XPath.
        /// </summary>
        private static XmlNamespaceManager CreateNamespaceManager(XmlDocument document)
        {
            var manager = new XmlNamespaceManager(document.NameTable);
            var declarations = document.SelectNodes("//*").Cast<XmlElement>()
                .SelectMany(x => x.Attributes.Cast<XmlAttribute>())
                .Where(x => x.Prefix == "xmlns");
            foreach (var declaration in declarations)
            {
                if (manager.LookupNamespace(declaration.LocalName) == null)
                {
                    manager.AddNamespace(declaration.LocalName, declaration.Value);
                }
            }
            if (manager.LookupNamespace("ds") == null)
            {
                manager.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            }
            return manager;
        }

        private static Reference CreateReference(XmlReference xmlReference)
        {
            var reference = new Reference(xmlReference.Uri ?? string.Empty)
            {
                DigestMethod = xmlReference.DigestAlgorithm
            };
            if (!string.IsNullOrEmpty(xmlReference.Id))
            {
                reference.Id = xmlReference.Id;
            }
            if (!string.IsNullOrEmpty(xmlReference.Type))
            {
                reference.Type = xmlReference.Type;
            }
            foreach (var xmlTransform in xmlReference.Transforms)
            {
                reference.AddTransform(CreateTransform(xmlTransform));
            }
            return reference;
        }

        private static Transform CreateTransform(XmlTransform xmlTransform)
        {
            var transform = CryptoConfig.CreateFromName(xmlTransform.Algorithm) as Transform;
            if (transform == null)
            {
                throw new CryptographicException(string.Format("Преобразование \"{0}\" не поддерживается.", xmlTransform.Algorithm));
            }
            if (!string.IsNullOrEmpty(xmlTransform.Value))
            {
                LoadTransformValue(transform, xmlTransform.Value);
            }
            return transform;
        }

        private static void LoadTransformValue(Transform transform, string value)
        {
            var exclusiveCanonicalization = transform as XmlDsigExcC14NTransform;
            if (exclusiveCanonicalization != null)
            {
                exclusiveCanonicalization.InclusiveNamespacesPrefixList = value;
                return;
            }

            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            if (transform is XmlDsigXPathTransform)
            {
                var xpath = document.CreateElement("XPath", SignedXml.XmlDsigNamespaceUrl);
                xpath.InnerText = value;
                document.AppendChild(xpath);
            }
            else
            {
                // Разметка параметра, например таблица стилей XSLT.
                document.LoadXml(value);
            }
            transform.LoadInnerXml(document.ChildNodes);
        }
    }
}
