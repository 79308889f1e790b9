/*
 * Tests the document-level logic: how XML text is turned into bytes, how decrypted base64 text is
 * read as signed data, how a certificate request document is built from a distinguished name, and
 * how private key containers are named for each provider. Two private fakes replace the website
 * provider and the decryptor, so no browser and no real encryption are needed.
 * CreateRequestDocumentCreator wires the request creator to a fixed website and to a provider
 * informer built from AppSettings.
 */
using System;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Lantevan.Lss.Common;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Implementation;
using Lantevan.Lss.Logic.Implementation.Cryptography;
using Lantevan.Lss.Logic.Implementation.CryptoProviders;
using Lantevan.Lss.Logic.Implementation.Documents.Creators;
using Lss.Logic.Implementation;
using Lss.Logic.Implementation.Documents;
using Xunit;

namespace Lss.Tests
{
    public class DocumentTests
    {
        [Fact]
        public void XmlBytesUseTheDeclaredEncoding()
        {
            // The declaration names windows-1251, so the expected bytes are that encoding. The
            // plain string has no declaration and is expected as UTF-8. The unclosed "<a>" is not
            // well-formed XML and must throw.
            const string declared = "<?xml version=\"1.0\" encoding=\"windows-1251\"?><a>Я</a>";
            const string plain = "<a>Я</a>";

            Assert.Equal(Encoding.GetEncoding("windows-1251").GetBytes(declared), XmlUtils.ConvertToBytes(declared));
            Assert.Equal(Encoding.UTF8.GetBytes(plain), XmlUtils.ConvertToBytes(plain));
            Assert.Throws<InvalidOperationException>(() => XmlUtils.ConvertToBytes("<a>"));
        }

        [Fact]
        public void DecryptedBase64TextIsReadAsTheSignedData()
        {
            // The CMS is attached, so the content "данные" travels inside it.
            var cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes("данные")));
            cms.ComputeSignature(new CmsSigner(TestCertificates.Create("Подписант")));
            var verifier = new SignatureVerifier(new CertificateVerifier());

            // The fake decryptor returns the CMS as base64 text in UTF-8 rather than as raw DER.
            // The document is expected to recognise that text and decode it into one signature
            // with the original content.
            var report = new DocumentToDecryptAndVerify(new DecryptAndVerifyTask { RequestId = "1" })
                .DecryptAndVerifySign(new PlainDecryptor(Encoding.UTF8.GetBytes(Convert.ToBase64String(cms.Encode()))), verifier);
            // Bytes that are neither a CMS nor base64 of one must be refused with a message that
            // the signature format could not be determined.
            var error = Assert.Throws<InvalidOperationException>(() => new DocumentToDecryptAndVerify(new DecryptAndVerifyTask())
                .DecryptAndVerifySign(new PlainDecryptor(Encoding.UTF8.GetBytes("не подпись")), verifier));

            Assert.Single(report.VerifyReport.Signatures);
            Assert.Equal("данные", Encoding.UTF8.GetString(report.OriginalData));
            Assert.Contains("не удалось определить формат подписи", error.Message);
        }

        [Theory]
        [InlineData("", "Не задано поле Subject.")]
        [InlineData("Иванов Иван", "задано некорректно")]
        public void CertificateRequestDocumentNeedsADistinguishedName(string subject, string message)
        {
            var error = Assert.Throws<ArgumentException>(() => CreateRequestDocumentCreator().Create(new CreateCertificateRequestTask { Subject = subject }));

            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void CertificateRequestDocumentTakesTheGostProviderAndANewContainer()
        {
            var document = CreateRequestDocumentCreator().Create(new CreateCertificateRequestTask
            {
                RequestId = "7",
                Subject = "CN=Иванов Иван, O=Лантеван, C=RU",
                ByPassVisualization = true
            });

            Assert.Equal("Иванов Иван", document.CommonName);
            Assert.Equal("CN=Иванов Иван" + Environment.NewLine + "O=Лантеван" + Environment.NewLine + "C=RU", document.SubjectForUI);
            Assert.Equal("bank.test", document.SiteName);
            Assert.Equal("Lantevan Cryptographic Service Provider", document.CryptoProvider.Name);
            // The new container name starts with "lss-" and has a Folder, and NameForCsp is
            // expected to end with the bare Name.
            Assert.StartsWith("lss-", document.PrivateKeyContainerName.Name);
            Assert.True(document.PrivateKeyContainerName.Folder.HasValue);
            Assert.EndsWith(document.PrivateKeyContainerName.Name, document.PrivateKeyContainerName.NameForCsp);
        }

        [Fact]
        public void ContainerNamesOfOtherProvidersHaveNoFolder()
        {
            // Provider type 1 with this name is a Windows RSA provider, used as an example of a
            // provider that is not GOST.
            var other = new CryptoProviderImpl(new System.Security.Cryptography.CspParameters(1, "Microsoft Base Cryptographic Provider v1.0"));
            // GetFirstKnownGostProvider returns an Option, and Value is read without checking
            // HasValue, so the test relies on the Lantevan GOST provider being present.
            var lantevan = new CryptoProviderInformer(new AppSettings(new CertificateStore(new CertificateVerifier()))).GetFirstKnownGostProvider().Value;

            var name = other.CreatePrivateKeyContainerName();
            // A name created by another provider is passed to the Lantevan provider. The test
            // expects the Name to be kept and only NameForCsp to change, while the other
            // provider's name has no folder and NameForCsp equal to Name.
            var moved = lantevan.CreatePrivateKeyContainerName(name);

            Assert.False(name.Folder.HasValue);
            Assert.Equal(name.Name, name.NameForCsp);
            Assert.Equal(name.Name, moved.Name);
            Assert.NotEqual(moved.Name, moved.NameForCsp);
        }

        private static CertificateRequestDocumentCreator CreateRequestDocumentCreator()
        {
            var appSettings = new AppSettings(new CertificateStore(new CertificateVerifier()));
            return new CertificateRequestDocumentCreator(new DistinguishedNameParser(), new FixedWebsiteProvider(), new CryptoProviderInformer(appSettings));
        }

        /// <summary>
        /// A fixed address makes SiteName predictable.
        /// </summary>
        private sealed class FixedWebsiteProvider : IWebsiteProvider
        {
            public Website GetCurrentWebsite()
            {
                return new Website("https://bank.test");
            }
        }

        /// <summary>
        /// Ignores the encrypted input and the verify flag, and returns the bytes it was given
        /// together with a newly made certificate. This lets a test choose exactly what
        /// DecryptAndVerifySign receives as decrypted data.
        /// </summary>
        private sealed class PlainDecryptor : IDecryptor
        {
            private readonly byte[] data;

            public PlainDecryptor(byte[] data)
            {
                this.data = data;
            }

            public DecryptInfo Decrypt(byte[] encryptedData, bool verifyCertificate)
            {
                return new DecryptInfo { DecryptedData = data, DecryptCertificate = TestCertificates.Create("Получатель") };
            }

            public X509Certificate2 GetDecryptCertificate(byte[] encryptedData)
            {
                return null;
            }
        }
    }
}
