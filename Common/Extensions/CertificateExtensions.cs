/*
 * Converts Base64 into an X509Certificate2, tests key usage, reads a subject attribute through
 * DistinguishedNameParser, and serializes a certificate summary to JSON. ToJson fills a private
 * data contract, writes it into memory with DataContractJsonSerializer and returns the text
 * decoded as UTF-8.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Lantevan.Lss.Common.Extensions
{
    /// <summary>
    /// Расширения для работы с сертификатами.
    /// </summary>
    public static class CertificateExtensions
    {
        /// <summary>
        /// Декодирует сертификат из Base64.
        /// </summary>
        public static X509Certificate2 ToCertificate(this string certificateBase64)
        {
            // Convert.FromBase64String throws FormatException on invalid Base64. The decoded bytes
            // must be certificate data that the X509Certificate2 constructor accepts.
            return new X509Certificate2(Convert.FromBase64String(certificateBase64));
        }

        /// <summary>
        /// Разрешает ли расширение "Использование ключа" электронную подпись.
        /// </summary>
        public static bool HasDigitalSignatureKeyUsage(this X509Certificate2 certificate)
        {
            // A certificate with no key-usage extension returns false, so it counts as not
            // allowing signing. One matching extension is enough.
            return certificate.Extensions.OfType<X509KeyUsageExtension>()
                .Any(x => x.KeyUsages.HasFlag(X509KeyUsageFlags.DigitalSignature));
        }

        /// <summary>
        /// Возвращает значение атрибута субъекта, например "CN"; null, если сертификата или атрибута нет.
        /// </summary>
        public static string GetSubjectAttribute(this X509Certificate2 certificate, string attribute)
        {
            // Only a null certificate gives null without parsing. A subject that cannot be parsed
            // throws FormatException instead of returning null.
            return certificate == null ? null : new DistinguishedNameParser().GetAttribute(certificate.Subject, attribute);
        }

        /// <summary>
        /// Возвращает сертификат в виде json-объекта.
        /// </summary>
        public static string ToJson(this X509Certificate2 certificate)
        {
            // NotBefore and NotAfter are local times, so the round-trip "o" format writes them
            // with the local offset. RawData is the encoded certificate, sent as Base64.
            var info = new CertificateJson
            {
                Subject = certificate.Subject,
                Issuer = certificate.Issuer,
                SerialNumber = certificate.SerialNumber,
                Thumbprint = certificate.Thumbprint,
                NotBefore = certificate.NotBefore.ToString("o"),
                NotAfter = certificate.NotAfter.ToString("o"),
                Certificate = Convert.ToBase64String(certificate.RawData)
            };
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(CertificateJson)).WriteObject(stream, info);
                // DataContractJsonSerializer writes UTF-8 by default, which is why the buffer is
                // decoded as UTF-8.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// The Order values fix the sequence of properties in the JSON output to the order listed
        /// here.
        /// </summary>
        [DataContract]
        private sealed class CertificateJson
        {
            [DataMember(Order = 0)] public string Subject { get; set; }
            [DataMember(Order = 1)] public string Issuer { get; set; }
            [DataMember(Order = 2)] public string SerialNumber { get; set; }
            [DataMember(Order = 3)] public string Thumbprint { get; set; }
            [DataMember(Order = 4)] public string NotBefore { get; set; }
            [DataMember(Order = 5)] public string NotAfter { get; set; }
            [DataMember(Order = 6)] public string Certificate { get; set; }
        }
    }
}
