/*
 * A document whose data is encrypted for a set of recipient certificates. The constructor keeps
 * the data and decodes the task's certificates once. Encrypt passes those certificates, the raw
 * data and the base class verification flag to the encryptor and puts the result in a report.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Documents;

namespace Lss.Logic.Implementation.Documents
{
    public sealed class DocumentToEncrypt : Document
    {
        private readonly byte[] dataToEncrypt;

        public DocumentToEncrypt(EncryptTask task)
            : base(task)
        {
            dataToEncrypt = task.DataToEncrypt;
            // Decoding happens at construction, so if it throws, the document is never created and
            // Encrypt is never reached.
            EncryptCertificates = DecodeEncryptCertificates(task.Certificates);
        }

        public List<X509Certificate2> EncryptCertificates { get; private set; }

        public EncryptReport Encrypt(IEncryptor encryptor)
        {
            // Data is taken through GetRawData, which returns the task's bytes unchanged.
            var parameters = new EncryptionParameters
            {
                Certificates = EncryptCertificates,
                Data = GetRawData(),
                VerifyCertificate = VerifyCertificate
            };

            byte[] encryptedData = encryptor.Encrypt(parameters);
            return new EncryptReport(RequestId) { EncryptedData = encryptedData };
        }

        public override byte[] GetRawData()
        {
            return dataToEncrypt;
        }
    }
}
