/*
 * Checks that the license configuration file in the application folder carries a detached
 * signature made with one specific certificate. VerifySignature reads the XML and its .sig file
 * and passes both to the signature verifier. It then requires exactly one sign, which must be
 * valid and whose certificate thumbprint must match the stored constant. Any failed check throws
 * InvalidOperationException.
 */
using System;
using System.Linq;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Properties;
using NLog;

namespace Lantevan.Lss.Logic.Implementation.Configurations
{
	/// <summary>
	/// Проверка валидности конфигурации лицензирования.
	/// </summary>
	public sealed class LicenseConfigurationChecker
	{
		/// <summary>
		/// The expected signer thumbprint. It is compared with == against the certificate's
		/// Thumbprint, so every character, including letter case, must match.
		/// </summary>
		private const string LantevanCertificateThumbprint = "E78928967312942F0BAC4A13A2787CC89EC8016A";
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private readonly IFileSystem fileSystem;
		private readonly ISignatureVerifier signatureVerifier;

		/// <summary>
		/// Создает экземпляр объекта <see cref="LicenseConfigurationChecker" />.
		/// </summary>
		/// <param name="signatureVerifier">Верификатор подписи.</param>
		/// <param name="fileSystem">Файловая система.</param>
		/// <exception cref="ArgumentNullException">Параметр не задан.</exception>
		public LicenseConfigurationChecker(ISignatureVerifier signatureVerifier, IFileSystem fileSystem)
		{
			signatureVerifier.AssertNotNull("signatureVerifier");
			fileSystem.AssertNotNull("fileSystem");
			this.signatureVerifier = signatureVerifier;
			this.fileSystem = fileSystem;
		}

		/// <summary>
		/// Проверяет подпись файла конфигурации.
		/// </summary>
		/// <exception cref="InvalidOperationException">Подпись не валидна.</exception>
		public void VerifySignature()
		{
			const string configFileName = "LicenseConfiguration.xml";
			const string configSignFileName = "LicenseConfiguration.xml.sig";

			// The data file is passed as the original content because the signature file is
			// detached and holds only the signature.
			var configData = fileSystem.ReadApplicationFolderFile(configFileName);
			var configSignature = fileSystem.ReadApplicationFolderFile(configSignFileName);
			VerifySignature(configData, configSignature);
		}

		private void AssertIsTrue(bool condition, string errorMessage)
		{
			if (!condition)
			{
				throw new InvalidOperationException(errorMessage);
			}
		}

		private VerificationItem GetSign(byte[] configData, byte[] configSignature)
		{
			var verificationParameters = new SignatureVerificationParameters(null)
			{
				IsSignDetached = true,
				OriginalContent = configData,
				SignedData = configSignature
			};
			var signs = signatureVerifier.Verify(verificationParameters).Signs;
			// Both zero signs and more than one sign fail here, so the Single call on the next
			// line cannot throw.
			AssertIsTrue(signs.Count == 1, ErrorMessages.LicenseConfigShouldHaveSingleSign);
			return signs.Single();
		}

		private void VerifySignature(byte[] configData, byte[] configSignature)
		{
			logger.Debug("Проверка подписи файла лицензии.");
			var sign = GetSign(configData, configSignature);
			logger.Debug($"sign.IsValid: {sign.IsSignValid}");
			logger.Debug($"cert is not null {sign.CertificateInfo.Certificate != null}");
			logger.Debug($"sign cert Thumbprint {sign.CertificateInfo.Certificate?.Thumbprint}");
			logger.Debug($"lantevan cert Thumbprint {LantevanCertificateThumbprint}");
			// The checks run in this order: sign validity, presence of a certificate, then
			// thumbprint. The null check must come before the thumbprint comparison, because that
			// comparison reads Certificate without a null guard. The debug lines above use ?. for
			// the same reason.
			AssertIsTrue(sign.IsSignValid, ErrorMessages.LicenseConfigInvalidSign);
			AssertIsTrue(sign.CertificateInfo.Certificate != null, ErrorMessages.LicenseConfigSignHasNoCertificate);
			AssertIsTrue(
				sign.CertificateInfo.Certificate.Thumbprint == LantevanCertificateThumbprint,
				ErrorMessages.LicenseConfigSignCertificateMismatch);
		}
	}
}
