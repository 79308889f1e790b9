// Stand-in for Lantevan.CustomBazinga.Pki.CertificateRequests.Pkcs10CertificateRequest (the
// maker's PKI library, not available): a DER PKCS#10 request, checked by BouncyCastle.
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;

namespace Lantevan.CustomBazinga.Pki.CertificateRequests
{
    /// <summary>
    /// Запрос на сертификат в формате PKCS#10.
    /// </summary>
    public sealed class Pkcs10CertificateRequest
    {
        private readonly byte[] rawData;

        /// <exception cref="ArgumentNullException">Данные не заданы.</exception>
        /// <exception cref="ArgumentException">Данные не являются запросом PKCS#10.</exception>
        public Pkcs10CertificateRequest(byte[] rawData)
        {
            if (rawData == null)
            {
                throw new ArgumentNullException("rawData");
            }

            CertificationRequest request;
            try
            {
                request = CertificationRequest.GetInstance(Asn1Object.FromByteArray(rawData));
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Данные не являются запросом PKCS#10.", "rawData", ex);
            }

            this.rawData = (byte[])rawData.Clone();
            PublicKeyInfo = request.GetCertificationRequestInfo().SubjectPublicKeyInfo;
        }

        /// <summary>
        /// DER запроса.
        /// </summary>
        public byte[] RawData
        {
            get { return (byte[])rawData.Clone(); }
        }

        internal SubjectPublicKeyInfo PublicKeyInfo { get; private set; }
    }
}
