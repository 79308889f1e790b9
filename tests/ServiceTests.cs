using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Contracts.Tasks.Xml;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Pkcs;
using Xunit;

namespace Lss.Tests
{
    /// <summary>
    /// One test a job, through HTTP, from a website on the licensed bypass list.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private static readonly byte[] Data = Encoding.UTF8.GetBytes("Платежное поручение № 15");
        private readonly ServiceFixture service;

        public ServiceTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void SignAttachedThenVerify()
        {
            var response = service.Send("sign", SignTask(true));
            var signed = service.Read<SignReport>(response);
            var verified = service.Post<VerifyReport>("verify", new VerifyTask { RequestId = "2", SignedData = signed.SignedData, IsAttached = true, ByPassVisualization = true });

            Assert.Equal(ServiceFixture.Origin, response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Contains(service.Certificate.Thumbprint, signed.SignCertificateJson);
            Assert.Equal("2", verified.RequestId);
            Assert.True(verified.Signatures.Single().IsValid, string.Join("; ", verified.Signatures.Single().Messages));
        }

        [Fact]
        public void VerifyDetachedSignature()
        {
            var signed = service.Post<SignReport>("sign", SignTask(false));

            var valid = service.Post<VerifyReport>("verify", new VerifyTask { SignedData = signed.SignedData, OriginalData = Data, ByPassVisualization = true });
            var changed = service.Post<VerifyReport>("verify", new VerifyTask { SignedData = signed.SignedData, OriginalData = new byte[] { 1 }, ByPassVisualization = true });

            Assert.True(valid.Signatures.Single().IsValid);
            Assert.False(changed.Signatures.Single().IsValid);
        }

        [Fact]
        public void SignAndEncryptThenDecryptAndVerify()
        {
            var encrypted = service.Post<SignAndEncryptReport>("signAndEncrypt", new SignAndEncryptTask
            {
                DataToSignAndEncrypt = Data,
                Certificates = new List<string> { service.CertificateBase64 },
                SignCertificate = service.CertificateBase64,
                VerifyCertificate = true,
                ByPassVisualization = true
            });

            var report = service.Post<DecryptAndVerifySignReport>("decryptAndVerify", new DecryptAndVerifyTask
            {
                EnctyptedDataAndSign = encrypted.SignedAndEncryptedData,
                VerifyCertificate = true,
                ByPassVisualization = true
            });

            Assert.Equal(Data, report.OriginalData);
            Assert.True(report.VerifyReport.Signatures.Single().IsValid);
            Assert.Contains(service.Certificate.Thumbprint, report.DecryptionCertificateJson);
        }

        [Fact]
        public void EncryptThenDecrypt()
        {
            var encrypted = service.Post<EncryptReport>("encrypt", new EncryptTask
            {
                DataToEncrypt = Data,
                Certificates = new List<string> { service.CertificateBase64 },
                ByPassVisualization = true
            });

            var decrypted = service.Post<DecryptReport>("decrypt", new DecryptTask { EncryptedData = encrypted.EncryptedData, ByPassVisualization = true });

            Assert.NotEqual(Data, encrypted.EncryptedData);
            Assert.Equal(Data, decrypted.DecryptedData);
        }

        [Fact]
        public void SignXmlThenVerify()
        {
            var signed = service.Post<SignXmlReport>("signXml", new SignXmlTask
            {
                Xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Платеж><Сумма>100</Сумма></Платеж>",
                SignCertificate = service.CertificateBase64,
                SignatureLocationPath = "/*",
                SignatureId = "Подпись1",
                CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#",
                References = new List<ReferenceInfo>
                {
                    new ReferenceInfo
                    {
                        Uri = string.Empty,
                        Transforms = new List<TransformInfo> { new TransformInfo { Algorithm = "http://www.w3.org/2000/09/xmldsig#enveloped-signature" } }
                    }
                },
                ByPassVisualization = true
            });

            var valid = service.Post<VerifyReport>("verifySignedXml", new VerifySignedXmlTask { SignedXml = signed.SignedXml, ByPassVisualization = true });
            var changed = service.Post<VerifyReport>("verifySignedXml", new VerifySignedXmlTask { SignedXml = signed.SignedXml.Replace(">100<", ">900<"), ByPassVisualization = true });

            Assert.Contains("Id=\"Подпись1\"", signed.SignedXml);
            Assert.True(valid.Signatures.Single().IsValid, string.Join("; ", valid.Signatures.Single().Messages));
            Assert.False(changed.Signatures.Single().IsValid);
        }

        [Fact]
        public void SpecialSignatureIsDetached()
        {
            var report = service.Post<SignReport>("specialSign01", new SpecialSign01Task
            {
                DataToSign = Data,
                SignCertificate = service.CertificateBase64,
                ByPassVisualization = true
            });

            var cms = new SignedCms(new ContentInfo(Data), true);
            cms.Decode(report.SignedData);
            cms.CheckSignature(true);
            Assert.Equal(service.Certificate.Thumbprint, cms.SignerInfos[0].Certificate.Thumbprint);
        }

        [Fact]
        public void CertificateRequestThenInstallTheIssuedCertificate()
        {
            var request = new Pkcs10CertificationRequest(Convert.FromBase64String(service.Post<CertificateRequestReport>(
                "createCertificateRequest", CertificateRequestTask("CN=Петров Петр, O=Лантеван")).Request));
            Assert.True(request.Verify());
            Assert.Contains("Петров Петр", request.GetCertificationRequestInfo().Subject.ToString());

            var issued = TestCertificates.IssueFor(request.GetPublicKey(), "CN=Петров Петр", service.Certificate);
            var install = new InstallCertificateTask { RequestId = "9", Certificate = Convert.ToBase64String(issued.RawData) };
            try
            {
                Assert.Equal("9", service.Post<Report>("installCertificate", install).RequestId);
                Assert.NotNull(service.Container.Resolve<Lantevan.Lss.Logic.ICertificateStore>().GetByThumbprint(issued.Thumbprint, StoreName.My, StoreLocation.CurrentUser));

                // The request's link is used once: a second install finds none.
                var again = Assert.Throws<InvalidOperationException>(() => service.Post<Report>("installCertificate", install));
                Assert.Contains("Не найден запрос", again.Message);
            }
            finally
            {
                TestCertificates.Remove(StoreName.My, issued);
            }
        }

        [Fact]
        public void HashIsGostR341194()
        {
            var report = service.Post<HashReport>("hash", new HashTask { Data = Data });

            var digest = new Gost3411Digest();
            digest.BlockUpdate(Data, 0, Data.Length);
            var expected = new byte[digest.GetDigestSize()];
            digest.DoFinal(expected, 0);
            Assert.Equal(expected, report.Hash);
        }

        [Fact]
        public void BannedSiteIsRefused()
        {
            service.Container.Resolve<IWebsitesBypassBook>().AddToBanned(new Website("https://banned.lss.test"));

            var error = Assert.Throws<InvalidOperationException>(() => service.Post<SignReport>("sign", SignTask(true), "https://banned.lss.test"));

            Assert.Contains("Операция отменена пользователем.", error.Message);
        }

        [Fact]
        public void BadInputIsAnsweredWithItsMessage()
        {
            var error = Assert.Throws<InvalidOperationException>(() => service.Post<CertificateRequestReport>("createCertificateRequest", CertificateRequestTask("Петров")));

            Assert.Contains("Поле Subject со значением \\\"Петров\\\" задано некорректно.", error.Message);
        }

        private static CreateCertificateRequestTask CertificateRequestTask(string subject)
        {
            return new CreateCertificateRequestTask
            {
                Subject = subject,
                ExtendedKeyUsages = new List<string> { "1.3.6.1.5.5.7.3.2" },
                ByPassVisualization = true
            };
        }

        private SignTask SignTask(bool isAttached)
        {
            return new SignTask
            {
                RequestId = "1",
                DataToSign = Data,
                IsAttached = isAttached,
                SignCertificate = service.CertificateBase64,
                VerifyCertificate = true,
                ByPassVisualization = true
            };
        }
    }
}
