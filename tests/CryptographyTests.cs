/*
 * Tests the certificate verifier, signer, signature verifier and decryptor against self-signed
 * certificates made by TestCertificates. Every component under test is given the test class's own
 * CertificateVerifier, so a difference in behaviour comes from the component and not from how
 * certificates are checked. The chain check trusts a certificate only for a moment and untrusts it
 * in a finally block. The Parameters helper builds signing parameters with no timestamp server, so
 * signing needs no network.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Implementation;
using Lantevan.Lss.Logic.Implementation.Cryptography;
using Nelibur.Sword.DataStructures;
using Xunit;

namespace Lss.Tests
{
    public class CryptographyTests
    {
        /// <summary>
        /// The fixed text is encoded as UTF-8 so its bytes can be compared exactly with the content
        /// recovered from a decoded CMS.
        /// </summary>
        private static readonly byte[] Content = Encoding.UTF8.GetBytes("Договор № 1");
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets a fresh
        /// verifier.
        /// </summary>
        private readonly CertificateVerifier verifier = new CertificateVerifier();

        [Fact]
        public void CertificateVerifierChecksTimeAndChain()
        {
            // The expired certificate's validity ended a year ago and the future one starts a year
            // ahead, so both fail the Time check for opposite reasons.
            var expired = TestCertificates.Create("Просрочен", DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddYears(-1));
            var future = TestCertificates.Create("Будущий", DateTime.UtcNow.AddYears(1), DateTime.UtcNow.AddYears(2));
            var current = TestCertificates.Create("Действующий");

            // Only the expired case has its exact message pinned. For the future certificate the
            // test checks only that the exception is an InvalidOperationException.
            Assert.Equal("Сертификат просрочен.", Record.Exception(() => verifier.Verify(expired, CertificateVerifyFlags.Time)).Message);
            Assert.IsType<InvalidOperationException>(Record.Exception(() => verifier.Verify(future, CertificateVerifyFlags.Time)));
            Assert.True(verifier.IsVerified(current, CertificateVerifyFlags.Time));
            // A null certificate with no checks requested is expected to count as verified.
            Assert.True(verifier.IsVerified(null, CertificateVerifyFlags.None));

            // A self-signed certificate builds a chain only once it is trusted.
            Assert.False(verifier.IsVerified(current, CertificateVerifyFlags.Chain));
            // Adding the certificate to Root makes it its own trusted anchor. The finally block
            // removes it even when the assertion fails; otherwise the certificate would stay
            // trusted in the user's store for later tests and runs.
            TestCertificates.AddToStore(StoreName.Root, current);
            try
            {
                Assert.True(verifier.IsVerified(current, CertificateVerifyFlags.StandardChecks));
            }
            finally
            {
                TestCertificates.Remove(StoreName.Root, current);
            }

            // The list holds one valid and two failing certificates. The test expects a single
            // exception that names every failing certificate in quotes with its reason and leaves
            // out the valid one, so the check cannot stop at the first failure.
            var error = Assert.Throws<InvalidOperationException>(() =>
                verifier.Verify(new List<X509Certificate2> { current, expired, future }, CertificateVerifyFlags.Time));
            Assert.Contains("\"Просрочен\": Сертификат просрочен.", error.Message);
            Assert.Contains("\"Будущий\"", error.Message);
            Assert.DoesNotContain("\"Действующий\"", error.Message);
        }

        [Fact]
        public void SignerCoSignsAndRefusesADetachedSignatureWithoutContent()
        {
            // The signer is built around a TimeStampService, but Parameters passes an empty
            // TspConnection.
            var signer = new Signer(new TimeStampService(new Lantevan.CustomBazinga.Pki.Pkcs.TimeStamping.SignedCmsTimeStamper()), verifier);
            var first = TestCertificates.Create("Первый");
            var second = TestCertificates.Create("Второй");

            byte[] signed = signer.Sign(Parameters(Content, first, false));
            // The second call passes the already-signed CMS as data. The decoded result must hold
            // two SignerInfos around the original content, not a signature wrapped in another
            // signature.
            byte[] coSigned = signer.Sign(Parameters(signed, second, false));
            var cms = new SignedCms();
            cms.Decode(coSigned);
            Assert.Equal(2, cms.SignerInfos.Count);
            Assert.Equal(Content, cms.ContentInfo.Content);

            // A detached signature carries no content, so co-signing it without OriginalData is
            // expected to fail with a message asking for the source data.
            byte[] detached = signer.Sign(Parameters(Content, first, true));
            var error = Assert.Throws<InvalidOperationException>(() => signer.Sign(Parameters(detached, second, true)));
            Assert.Contains("необходимо задать исходные данные", error.Message);

            var withContent = Parameters(detached, second, true);
            withContent.OriginalData = Content;
            // A detached CMS can be decoded only after the original content is supplied through
            // ContentInfo with detached set to true.
            var detachedCms = new SignedCms(new ContentInfo(Content), true);
            detachedCms.Decode(signer.Sign(withContent));
            Assert.Equal(2, detachedCms.SignerInfos.Count);
        }

        [Fact]
        public void SignatureVerifierReportsChangedContentAsInvalid()
        {
            var certificate = TestCertificates.Create("Подписант");
            var cms = new SignedCms(new ContentInfo(Content), true);
            cms.ComputeSignature(new CmsSigner(certificate));
            var signatureVerifier = new SignatureVerifier(verifier);

            // The same detached signature is checked twice, once against the signed text and once
            // against text that differs by one character. Signs[0] is the report for the single
            // signer.
            var valid = signatureVerifier.Verify(new SignatureVerificationParameters("1")
            {
                IsSignDetached = true,
                OriginalContent = Content,
                SignedData = cms.Encode()
            }).Signs[0];
            var changed = signatureVerifier.Verify(new SignatureVerificationParameters("2")
            {
                IsSignDetached = true,
                OriginalContent = Encoding.UTF8.GetBytes("Договор № 2"),
                SignedData = cms.Encode()
            }).Signs[0];

            Assert.True(valid.IsSignValid);
            // A changed content is reported as an invalid signature with a message rather than
            // thrown as an exception.
            Assert.False(changed.IsSignValid);
            Assert.Equal("Некорректная подпись.", changed.ErrorMessage);
            // The signature is detached, so there is no embedded content to extract, and the call
            // is expected to throw.
            Assert.Throws<InvalidOperationException>(() => signatureVerifier.GetSignedContent(cms.Encode()));
            Assert.False(signatureVerifier.IsSignedData(Content));
        }

        [Fact]
        public void DecryptorNeedsARecipientCertificateInTheStore()
        {
            // The recipient certificate is only created, never added to a store, so the
            // decryptor's CertificateStore cannot find a certificate to decrypt with.
            var recipient = TestCertificates.Create("Получатель");
            byte[] encrypted = new Encryptor(verifier).Encrypt(new EncryptionParameters
            {
                Certificates = new List<X509Certificate2> { recipient },
                Data = Content
            });

            var error = Assert.Throws<InvalidOperationException>(() =>
                new Decryptor(new CertificateStore(verifier), verifier).Decrypt(encrypted, false));

            Assert.Contains("Не найден сертифкат", error.Message);
        }

        /// <summary>
        /// An empty TspConnection means no timestamp server is configured for the signature.
        /// </summary>
        private static SignatureParameters Parameters(byte[] data, X509Certificate2 certificate, bool isDetach)
        {
            return new SignatureParameters
            {
                Data = data,
                Certificate = certificate,
                IsDetach = isDetach,
                TspConnection = Option<TspConnectionParameters>.Empty
            };
        }
    }
}
