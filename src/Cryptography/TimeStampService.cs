/*
 * Adds a timestamp from a timestamp server to each signer of a CMS signed message, in signer index
 * order. It first requires Windows NT version 6.1 or later. It then calls the timestamper for each
 * signer and logs and rewraps any failure as InvalidOperationException.
 */
using System;
using Lantevan.CustomBazinga.Pki.Pkcs.TimeStamping;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Implementation.Properties;
using NLog;

namespace Lantevan.Lss.Logic.Implementation.Cryptography
{
	/// <summary>
	/// Сервис штампа времени.
	/// </summary>
	public class TimeStampService : ITimeStampService
	{
		private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();
		private readonly SignedCmsTimeStamper signedCmsTimeStamper;

		/// <summary>
		/// Создает экземпляр объекта <see cref="TimeStampService"/>.
		/// </summary>
		/// <param name="signedCmsTimeStamper">Штамп времени для подписей.</param>
		/// <exception cref="ArgumentNullException">Не задан параметр.</exception>
		public TimeStampService(SignedCmsTimeStamper signedCmsTimeStamper)
		{
			signedCmsTimeStamper.AssertNotNull("signedCmsTimeStamper");
			this.signedCmsTimeStamper = signedCmsTimeStamper;
		}

		public void AddTimeStamps(System.Security.Cryptography.Pkcs.SignedCms signedCms, TspConnectionParameters tspConnectionParameters)
		{
			signedCms.AssertNotNull("signedCms");
			tspConnectionParameters.AssertNotNull("tspConnectionParameters");

			CheckIsWindowsSevenOrHigher();

			// Signers are addressed by index. The first signer that fails stops the loop, so later
			// signers are not attempted.
			for (var i = 0; i < signedCms.SignerInfos.Count; i++)
			{
				AddTimeStampToSigner(signedCms, i, tspConnectionParameters);
			}
		}

		private static void CheckIsWindowsSevenOrHigher()
		{
			OperatingSystem osInfo = Environment.OSVersion;
			// The message treats version 6.1 as Windows 7. For example, 6.0 fails this check and
			// 10.0 passes.
			bool isWin7OrHigher =
				(osInfo.Platform == PlatformID.Win32NT) &&
				(osInfo.Version >= new Version(6, 1));

			if (!isWin7OrHigher)
			{
				throw new InvalidOperationException("Функция штампа времени для подписи доступна для Windows 7 и выше.");
			}
		}

		private void AddTimeStampToSigner(
			System.Security.Cryptography.Pkcs.SignedCms signedCms, 
			int signerIndex, 
			TspConnectionParameters tspConnectionParameters)
		{
			try
			{
				signedCmsTimeStamper.AddTimeStamp(signedCms, signerIndex, tspConnectionParameters.Url, tspConnectionParameters.Timeout);
			}
			catch (Exception ex)
			{
				// The original exception is only logged. The thrown exception carries the generic
				// message and no inner exception.
				logger.Error(ErrorMessages.RetrieveTimeStampFailed, ex);
				throw new InvalidOperationException(ErrorMessages.RetrieveTimeStampFailed);
			}
		}
	}
}
