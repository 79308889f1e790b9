// Stand-in for Lantevan.CustomBazinga.Pki.Pkcs.TimeStamping.SignedCmsTimeStamper (the maker's PKI
// library, not available): gets an RFC 3161 time-stamp token with BouncyCastle and adds it to a
// signer of a SignedCms as its unsigned attribute.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Pkcs;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using BcContentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo;
using BcSignerInfo = Org.BouncyCastle.Asn1.Cms.SignerInfo;
using PkcsObjectIdentifiers = Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers;

namespace Lantevan.CustomBazinga.Pki.Pkcs.TimeStamping
{
    /// <summary>
    /// Добавляет штампы времени к подписям CMS.
    /// </summary>
    public class SignedCmsTimeStamper
    {
        private const string TimeStampQueryContentType = "application/timestamp-query";

        /// <summary>
        /// Получает штамп времени на подпись подписчика и добавляет его неподписанным атрибутом
        /// id-aa-signatureTimeStampToken (1.2.840.113549.1.9.16.2.14).
        /// </summary>
        /// <param name="signedCms">Подписанное сообщение; заменяется сообщением со штампом.</param>
        /// <param name="signerIndex">Номер подписчика.</param>
        /// <param name="url">Адрес службы штампов времени.</param>
        /// <param name="timeout">Тайм-аут запроса, мс.</param>
        /// <exception cref="ArgumentNullException">Параметр не задан.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Нет подписчика с таким номером.</exception>
        /// <exception cref="InvalidOperationException">Служба не выдала штамп.</exception>
        public void AddTimeStamp(SignedCms signedCms, int signerIndex, string url, int? timeout)
        {
            if (signedCms == null)
            {
                throw new ArgumentNullException("signedCms");
            }
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            if (signerIndex < 0 || signerIndex >= signedCms.SignerInfos.Count)
            {
                throw new ArgumentOutOfRangeException("signerIndex");
            }

            // The signer is found in the encoded message by its signature value, not by its
            // position: an encoder may put the signers in another order than SignerInfos.
            var signature = signedCms.SignerInfos[signerIndex].GetSignature();
            var contentInfo = BcContentInfo.GetInstance(Asn1Object.FromByteArray(signedCms.Encode()));
            var signedData = SignedData.GetInstance(contentInfo.Content);
            var signerInfos = signedData.SignerInfos.Cast<Asn1Encodable>().Select(BcSignerInfo.GetInstance).ToList();
            var position = signerInfos.FindIndex(x => x.EncryptedDigest.GetOctets().SequenceEqual(signature));
            if (position < 0)
            {
                throw new InvalidOperationException("Подписчик не найден в закодированном сообщении.");
            }

            var signer = signerInfos[position];
            var token = RequestToken(signer, url, timeout);

            var unsignedAttributes = signer.UnauthenticatedAttributes == null
                ? new AttributeTable(new Asn1EncodableVector())
                : new AttributeTable(signer.UnauthenticatedAttributes);
            unsignedAttributes = unsignedAttributes.Add(
                PkcsObjectIdentifiers.IdAASignatureTimeStampToken, Asn1Object.FromByteArray(token.GetEncoded()));

            signerInfos[position] = new BcSignerInfo(signer.SignerID, signer.DigestAlgorithm, signer.AuthenticatedAttributes,
                signer.DigestEncryptionAlgorithm, signer.EncryptedDigest, new DerSet(unsignedAttributes.ToAsn1EncodableVector()));

            // BerSet keeps the signers in their order.
            var stamped = new SignedData(signedData.DigestAlgorithms, signedData.EncapContentInfo, signedData.Certificates,
                signedData.CRLs, new BerSet(new Asn1EncodableVector(signerInfos.ToArray())));
            signedCms.Decode(new BcContentInfo(contentInfo.ContentType, stamped).GetDerEncoded());
        }

        private static TimeStampToken RequestToken(BcSignerInfo signer, string url, int? timeout)
        {
            var digestOid = signer.DigestAlgorithm.Algorithm.Id;
            var digest = DigestUtilities.CalculateDigest(digestOid, signer.EncryptedDigest.GetOctets());

            var generator = new TimeStampRequestGenerator();
            generator.SetCertReq(true);
            var request = generator.Generate(digestOid, digest, BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            var body = request.GetEncoded();

            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = TimeStampQueryContentType;
            webRequest.ContentLength = body.Length;
            if (timeout.HasValue)
            {
                webRequest.Timeout = timeout.Value;
                webRequest.ReadWriteTimeout = timeout.Value;
            }
            using (var stream = webRequest.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            TimeStampResponse response;
            using (var webResponse = webRequest.GetResponse())
            using (var stream = webResponse.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                response = new TimeStampResponse(buffer.ToArray());
            }

            response.Validate(request);
            if (response.TimeStampToken == null)
            {
                throw new InvalidOperationException(string.Format(
                    "Служба штампов времени не выдала штамп: {0}.", response.GetStatusString()));
            }
            return response.TimeStampToken;
        }
    }
}
