// Stand-in for Lantevan.CustomBazinga (the maker's PKI library, not available): public key
// conversions between .NET and BouncyCastle (Mono cannot decode a GOST key through PublicKey.Key).
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Lantevan.CustomBazinga.Pki
{
    internal static class PublicKeys
    {
        public static PublicKey ToPublicKey(SubjectPublicKeyInfo info)
        {
            var parameters = info.AlgorithmID.Parameters;
            return new PublicKey(
                new Oid(info.AlgorithmID.Algorithm.Id),
                new AsnEncodedData(parameters == null ? new byte[0] : parameters.ToAsn1Object().GetDerEncoded()),
                new AsnEncodedData(info.PublicKeyData.GetBytes()));
        }

        public static SubjectPublicKeyInfo ToSubjectPublicKeyInfo(PublicKey publicKey)
        {
            var encodedParameters = publicKey.EncodedParameters == null ? null : publicKey.EncodedParameters.RawData;
            var algorithm = encodedParameters == null || encodedParameters.Length == 0
                ? new AlgorithmIdentifier(new DerObjectIdentifier(publicKey.Oid.Value))
                : new AlgorithmIdentifier(new DerObjectIdentifier(publicKey.Oid.Value), Asn1Object.FromByteArray(encodedParameters));
            return new SubjectPublicKeyInfo(algorithm, publicKey.EncodedKeyValue.RawData);
        }

        /// <summary>
        /// Открытый ключ сертификата, разобранный BouncyCastle.
        /// </summary>
        public static SubjectPublicKeyInfo FromCertificate(X509Certificate2 certificate)
        {
            return X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(certificate.RawData)).SubjectPublicKeyInfo;
        }

        /// <summary>
        /// Один ли это ключ: сравниваются алгоритм и значение ключа (параметры алгоритма УЦ может
        /// закодировать иначе).
        /// </summary>
        public static bool AreSame(SubjectPublicKeyInfo first, SubjectPublicKeyInfo second)
        {
            return first.AlgorithmID.Algorithm.Equals(second.AlgorithmID.Algorithm) &&
                   first.PublicKeyData.GetBytes().SequenceEqual(second.PublicKeyData.GetBytes());
        }

        /// <summary>
        /// Идентификатор ключа для имен файлов: хэш значения ключа.
        /// </summary>
        public static string GetKeyId(SubjectPublicKeyInfo info)
        {
            return LocalStorage.ToHex(LocalStorage.Sha256(info.PublicKeyData.GetBytes()));
        }
    }
}
