/*
 * Verifies certificates against a set of flags: chain building, validity period against local
 * time, and online revocation. Each check runs only when its flag is present. A failed check
 * throws InvalidOperationException with a readable message, and IsVerified turns that exception
 * into false. The list overload checks a single certificate directly; for several certificates it
 * collects every failure into one message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Cryptography;

namespace Lantevan.Lss.Logic.Implementation.Cryptography
{
	/// <summary>
	/// Верификатор сертификатов.
	/// </summary>
	public sealed class CertificateVerifier : ICertificateVerifier
	{
		private const string ChainErrorMessageHeader = "При проверке цепочки сертификата выявлены следующие ошибки:";
		private const string InvalidChainErrorMessage = "Не удалось построить цепочку для сертификата.";
		private const string InvalidNotAfterErrorMessage = "Сертификат просрочен.";
		private const string InvalidNotBeforeErrorMessage = "Время начала действия сертификата ещё не наступило.";
		private const string ManyCertificatesErrorMessageHeader = "При проверке сертификатов произошли следующие ошибки:";
		/// <summary>
		/// Format slots: {0} is a line break, {1} the subject CN, and {2} that certificate's error
		/// text.
		/// </summary>
		private const string CertificateErrorMessageTemplate = "{0}Cертификат \"{1}\": {2}";

		/// <summary>
		/// Проверяет функциональное применение сертификата.
		/// </summary>
		/// <param name="certificate">Проверяемый сертификат.</param>
		/// <param name="flags">Параметры проверки.</param>
		/// <returns><see langword="true"/>, если сертификат прошел проверку; иначе <see langword="false"/>.</returns>
		public bool IsVerified(X509Certificate2 certificate, CertificateVerifyFlags flags)
		{
			try
			{
				// Only InvalidOperationException is turned into false; any other exception from
				// the checks propagates to the caller.
				Verify(certificate, flags);
			}
			catch (InvalidOperationException)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Проверяет функциональное применение сертификата.
		/// </summary>
		/// <param name="certificate">Проверяемый сертификат.</param>
		/// <param name="flags">Параметры проверки.</param>
		/// <exception cref="InvalidOperationException">При проверке сертификата произошли ошибки.</exception>
		public void Verify(X509Certificate2 certificate, CertificateVerifyFlags flags)
		{
			// None skips every check, so any certificate passes.
			if (flags == CertificateVerifyFlags.None)
			{
				return;
			}

			// The checks run in the order chain, time, revocation. The first failure throws, so
			// the later checks are skipped.
			if (flags.ContainsFlag(CertificateVerifyFlags.Chain))
			{
				CheckChain(certificate);
			}

			if (flags.ContainsFlag(CertificateVerifyFlags.Time))
			{
				CheckTime(certificate);
			}

			if (flags.ContainsFlag(CertificateVerifyFlags.Revocation))
			{
				CheckRevocation(certificate);
			}
		}

		/// <summary>
		/// Проверяет функциональное применение сертификатов.
		/// </summary>
		/// <param name="certificates">Проверяемые сертификаты.</param>
		/// <param name="flags">Параметры проверки.</param>
		/// <exception cref="InvalidOperationException">При проверке сертификата произошли ошибки.</exception>
		public void Verify(List<X509Certificate2> certificates, CertificateVerifyFlags flags)
		{
			// An empty list is rejected by the assertion. A single certificate goes straight to
			// Verify, so its own message is thrown without the multi-certificate header.
			certificates.AssertNotEmpty("certificates");
			if (certificates.Count == 1)
			{
				Verify(certificates.First(), flags);
				return;
			}

			VerifyMany(certificates, flags);
		}

		private static string GetChainError(X509Chain chain)
		{
			var message = ChainErrorMessageHeader;
			foreach (var status in chain.ChainStatus)
			{
				message += Environment.NewLine + status.StatusInformation;
			}

			return message;
		}

		private void CheckChain(X509Certificate2 certificate)
		{
			// Revocation is not checked and time validity is ignored here, because both have their
			// own flags. Only other chain problems make Build return false.
			var chain = new X509Chain
			{
				ChainPolicy =
				{
					RevocationMode = X509RevocationMode.NoCheck,
					VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid
				}
			};

			var isChainBuilt = chain.Build(certificate);
			if (!isChainBuilt)
			{
				throw new InvalidOperationException(InvalidChainErrorMessage);
			}
		}

		private void CheckRevocation(X509Certificate2 certificate)
		{
			var chain = new X509Chain
			{
				ChainPolicy =
				{
					RevocationMode = X509RevocationMode.Online,
					VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid,
					RevocationFlag = X509RevocationFlag.ExcludeRoot
				}
			};

			var isChainBuilt = chain.Build(certificate);
			// A successfully built chain passes. On failure, only statuses other than
			// OfflineRevocation and NoError count, so an unreachable revocation server on its own
			// does not reject the certificate.
			if (isChainBuilt)
			{
				return;
			}

			var hasError = chain.ChainStatus.Any(x => HasError(x));
			if (hasError)
			{
				throw new InvalidOperationException(GetChainError(chain));
			}
		}

		private void CheckTime(X509Certificate2 certificate)
		{
			// Both sides are local times, because X509Certificate2 reports NotBefore and NotAfter
			// in local time.
			if (certificate.NotBefore > DateTime.Now)
			{
				throw new InvalidOperationException(InvalidNotBeforeErrorMessage);
			}

			if (certificate.NotAfter < DateTime.Now)
			{
				throw new InvalidOperationException(InvalidNotAfterErrorMessage);
			}
		}

		private bool HasError(X509ChainStatus status)
		{
			// Each status entry is compared as a whole value against the two accepted flags.
			return status.Status != X509ChainStatusFlags.OfflineRevocation && status.Status != X509ChainStatusFlags.NoError;
		}

		private void VerifyMany(IEnumerable<X509Certificate2> certificates, CertificateVerifyFlags flags)
		{
			var message = ManyCertificatesErrorMessageHeader;
			var hasErrors = false;
			foreach (var certificate in certificates)
			{
				try
				{
					Verify(certificate, flags);
				}
				catch (InvalidOperationException ex)
				{
					hasErrors = true;
					// Each failing certificate appends a line with its CN and error text, while
					// passing certificates add nothing. The exception is thrown only after every
					// certificate has been checked.
					message += string.Format(CertificateErrorMessageTemplate, Environment.NewLine, certificate.GetSubjectAttribute("CN"), ex.Message);
				}
			}

			if (hasErrors)
			{
				throw new InvalidOperationException(message);
			}
		}
	}
}
