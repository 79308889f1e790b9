/*
 * Shows a modal certificate selection window, filled with the store's signing certificates, and
 * returns the chosen certificate. SelectCertificate keeps the open window in a field while the
 * dialog is shown, so TryActivate can bring it to the front. The field is cleared when the dialog
 * ends, whether it returns normally or with an error.
 */
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Logic.Cryptography;
using Lss.UI.Visualization.Certificates;

namespace Lantevan.Lss.Logic.Implementation
{
	/// <summary>
	/// Средство выбора сертификата, основанное на окне диалога.
	/// </summary>
	public class DialogCertificateSelector : IDialogCertificateSelector
	{
		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
		private readonly IAppSettings appSettings;
		private readonly ICertificateStore certificateStore;
		/// <summary>
		/// Non-null only while SelectCertificate is showing the dialog; TryActivate does nothing
		/// otherwise.
		/// </summary>
		private SelectCertificateWindow activeDialogWindow;

		/// <summary>
		/// Создает экземпляр <see cref="DialogCertificateSelector" />.
		/// </summary>
		/// <param name="appSettings">Параметры работы приложения.</param>
		/// <param name="certificateStore">Хранилище сертификатов.</param>
		public DialogCertificateSelector(IAppSettings appSettings, ICertificateStore certificateStore)
		{
			this.appSettings = appSettings;
			this.certificateStore = certificateStore;
		}

		/// <summary>
		/// Активирует диалог выбора сертификата.
		/// </summary>
		public void TryActivate()
		{
			if (activeDialogWindow == null)
			{
				return;
			}

			activeDialogWindow.Activate();
		}

		/// <summary>
		/// Открывает диалоговое окно выбора сертификата для подписи.
		/// </summary>
		/// <param name="showMakeDefaultOption">Отображать ли опцию "запомнить выбор".</param>
		/// <param name="verifyFlags">Параметры проверки сертификата.</param>
		/// <returns>Выбранный сертификат.</returns>
		public X509Certificate2 SelectCertificate(bool showMakeDefaultOption, CertificateVerifyFlags verifyFlags)
		{
			activeDialogWindow = new SelectCertificateWindow();
			try
			{
				var viewModel = CreateViewModel(activeDialogWindow, showMakeDefaultOption, verifyFlags);
				activeDialogWindow.DataContext = viewModel;
				activeDialogWindow.ShowDialog();
				// A null DialogResult counts the same as false, so the method returns null instead
				// of a certificate.
				var result = activeDialogWindow.DialogResult ?? false;
				return result ? viewModel.GetSelectedCertificate() : null;
			}
			finally
			{
				// Cleared in finally, so after a normal return or an exception TryActivate cannot
				// reach a window that has already closed.
				activeDialogWindow = null;
			}
		}

		private SelectCertificateWindowViewModel CreateViewModel(SelectCertificateWindow window, bool showMakeDefaultOption, CertificateVerifyFlags verifyFlags)
		{
			var certificates = GetSignCertificatesSafely(verifyFlags);
			var viewModel = new SelectCertificateWindowViewModel(appSettings, window)
			{
				ShowUseDefaultOption = showMakeDefaultOption
			};
			viewModel.SetCertificates(certificates);
			return viewModel;
		}

		private X509Certificate2Collection GetSignCertificatesSafely(CertificateVerifyFlags verifyFlags)
		{
			try
			{
				// Any exception from the store or the verifier is logged and replaced with an
				// empty collection. The dialog still opens, but lists no certificates.
				return certificateStore.GetSignApplicableCertificates(verifyFlags);
			}
			catch (System.Exception ex)
			{
				logger.Error(ex);
				return new X509Certificate2Collection();
			}
		}
	}
}
