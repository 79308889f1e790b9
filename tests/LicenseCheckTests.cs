/*
 * Writes a licence configuration and its detached CMS signature next to the test binaries, then
 * expects LicenseConfigurationChecker.VerifySignature to refuse them. Both cases sign with a
 * self-made certificate. The second one also changes the configuration after signing, so it
 * expects a content mismatch instead of a wrong signer. Dispose deletes both files after each
 * test, because xUnit disposes the class instance once per test.
 */
using System;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Text;
using Lantevan.Lss.Logic.Implementation.Configurations;
using Lantevan.Lss.Logic.Implementation.Cryptography;
using Lantevan.Lss.Logic.Implementation.DocumentView;
using Xunit;

namespace Lss.Tests
{
    /// <summary>
    /// The licence check stays in force: a configuration signed by any certificate but the
    /// maker's is refused.
    /// </summary>
    public class LicenseCheckTests : IDisposable
    {
        /// <summary>
        /// The checker is expected to read both files from the application base directory, under
        /// the names in LicenseFileNames.
        /// </summary>
        private readonly string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseFileNames.Config);
        private readonly string signaturePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseFileNames.ConfigSignature);

        public void Dispose()
        {
            // File.Delete does not throw when the file does not exist, so cleanup also works after
            // a test that failed before writing.
            File.Delete(configPath);
            File.Delete(signaturePath);
        }

        [Fact]
        public void ConfigurationSignedByAnotherCertificateIsRefused()
        {
            WriteSignedConfiguration(tamper: false);

            var error = Assert.Throws<InvalidOperationException>(() => CreateChecker().VerifySignature());

            // The signature is valid for the content, so the only fault left is the signer, and
            // the expected message says another certificate made it.
            Assert.Contains("подпись выполнена другим сертификатом", error.Message);
        }

        [Fact]
        public void ChangedConfigurationIsRefused()
        {
            WriteSignedConfiguration(tamper: true);

            var error = Assert.Throws<InvalidOperationException>(() => CreateChecker().VerifySignature());

            // Here the stored content no longer matches the signature, and the expected message
            // says the signature is not correct.
            Assert.Contains("не верна", error.Message);
        }

        private static LicenseConfigurationChecker CreateChecker()
        {
            return new LicenseConfigurationChecker(new SignatureVerifier(new CertificateVerifier()), new FileSystem());
        }

        private void WriteSignedConfiguration(bool tamper)
        {
            var config = Encoding.UTF8.GetBytes("<license><whitelist><website domain='lss.test'/></whitelist></license>");
            // The detached flag keeps the content out of the signature file, so the checker must
            // pair it with the configuration file.
            var signedCms = new SignedCms(new ContentInfo(config), true);
            signedCms.ComputeSignature(new CmsSigner(TestCertificates.Create("Не производитель")));
            File.WriteAllBytes(signaturePath, signedCms.Encode());
            // The signature has already been computed and written over the original whitelist, so
            // replacing the domain afterwards leaves a signature that does not match the file.
            if (tamper)
            {
                config = Encoding.UTF8.GetBytes("<license><whitelist><website domain='evil.test'/></whitelist></license>");
            }
            File.WriteAllBytes(configPath, config);
        }
    }
}
