// Stand-in for Lantevan.CustomBazinga.Pki.CertificateRequests.CertificationRequestBuilder (the
// maker's PKI library, not available): encodes a PKCS#10 CertificationRequestInfo with BouncyCastle.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using BcX509Extension = Org.BouncyCastle.Asn1.X509.X509Extension;

namespace Lantevan.CustomBazinga.Pki.CertificateRequests
{
    /// <summary>
    /// Составляет тело запроса на сертификат (CertificationRequestInfo).
    /// </summary>
    public sealed class CertificationRequestBuilder
    {
        /// <summary>
        /// Расширение "имя шаблона сертификата" (szOID_ENROLL_CERTTYPE_EXTENSION).
        /// </summary>
        private const string TemplateNameExtensionOid = "1.3.6.1.4.1.311.20.2";

        public CertificationRequestBuilder()
        {
            Extensions = new X509ExtensionCollection();
        }

        /// <summary>
        /// Открытый ключ.
        /// </summary>
        public PublicKey PublicKey { get; set; }

        /// <summary>
        /// Имя шаблона сертификата; попадает в запрос расширением 1.3.6.1.4.1.311.20.2.
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// Имя субъекта.
        /// </summary>
        public X500DistinguishedName SubjectName { get; set; }

        /// <summary>
        /// Расширения, запрашиваемые для сертификата.
        /// </summary>
        public X509ExtensionCollection Extensions { get; private set; }

        /// <summary>
        /// Кодирует тело запроса: субъект, открытый ключ и атрибут extensionRequest с расширениями.
        /// </summary>
        /// <returns>DER CertificationRequestInfo.</returns>
        /// <exception cref="InvalidOperationException">Не задан ключ или субъект.</exception>
        public byte[] Encode()
        {
            if (PublicKey == null)
            {
                throw new InvalidOperationException("Не задан открытый ключ запроса.");
            }
            if (SubjectName == null)
            {
                throw new InvalidOperationException("Не задано имя субъекта запроса.");
            }

            var oids = new List<DerObjectIdentifier>();
            var values = new List<BcX509Extension>();
            foreach (var extension in Extensions)
            {
                oids.Add(new DerObjectIdentifier(extension.Oid.Value));
                values.Add(new BcX509Extension(extension.Critical, new DerOctetString(extension.RawData)));
            }
            if (!string.IsNullOrEmpty(TemplateName))
            {
                oids.Add(new DerObjectIdentifier(TemplateNameExtensionOid));
                values.Add(new BcX509Extension(false, new DerOctetString(new DerBmpString(TemplateName))));
            }

            var attributes = oids.Count == 0
                ? new DerSet()
                : new DerSet(new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest, new DerSet(new X509Extensions(oids, values))));

            var info = new CertificationRequestInfo(
                X509Name.GetInstance(Asn1Object.FromByteArray(SubjectName.RawData)),
                PublicKeys.ToSubjectPublicKeyInfo(PublicKey),
                attributes);
            return info.GetDerEncoded();
        }
    }
}
