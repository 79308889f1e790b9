/*
 * Shows a modal window that lets the user approve signing and encrypting a
 * DocumentToSignAndEncrypt in one step. The view model gets the document info, the signatures
 * already on the document, the encryption certificates and a preselected signing certificate.
 * After ShowDialog, approval returns the signing certificate held by the view model. A false or
 * null DialogResult throws OperationCanceledException instead.
 */
using System;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lantevan.Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Encrypting.Views;
using Lss.UI.Visualization.SigningAndEncrypting;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
	/// <summary>
	/// Предоставляет обработчику авторизации подписания и шифрования возможность визуального отображения данных об операции подписания и шифрования.
	/// </summary>
	public sealed class SignAndEncryptVisualHandler : VisualAuthorizerHandler<DocumentToSignAndEncrypt>
	{
		private readonly ICertificateVerifier certificateVerifier;
		private readonly IDialogCertificateSelector dialogCertificateSelector;

		public SignAndEncryptVisualHandler(
			IAppSettings appSettings,
			IDocumentViewerFactory documentViewerFactory,
			IDialogCertificateSelector dialogCertificateSelector,
			ICertificateVerifier certificateVerifier) :
				base(appSettings, documentViewerFactory)
		{
			this.dialogCertificateSelector = dialogCertificateSelector;
			this.certificateVerifier = certificateVerifier;
		}

		public override AuthorizationInfo Handle(DocumentToSignAndEncrypt document)
		{
			var window = new SignAndEncrypWindow();
			var viewModel = CreateSignAndEncrypViewModel(document, window);
		    window.DataContext = viewModel;
		    window.ShowDialog();

			var isApproved = window.DialogResult ?? false;
			if (!isApproved)
			{
				throw new OperationCanceledException("Операция электронной подписи и шифрования отклонена пользователем.");
			}

			// SignCertificateInfo is read only after approval, so it gives the certificate set
			// when the window closed, not necessarily the preselected one.
			return new AuthorizationInfo(viewModel.SignCertificateInfo.Certificate);
		}

		SignAndEncrypWindowViewModel CreateSignAndEncrypViewModel(
			DocumentToSignAndEncrypt document,
			IOperationAccessor operationAccessor)
		{
			var viewModel = new SignAndEncrypWindowViewModel(dialogCertificateSelector, operationAccessor, certificateVerifier)
			{
				DocumentInfo = CreateDocumentInfo(document),
				Signatures = CreateSignaturesViewModel(document.ExistingSigns),
				Certificates = new CertificatesGridViewModel(document.EncryptCertificates)
			};

			// Preselects the base class's DefaultCertificate so the window opens with a signing
			// certificate already filled in.
			viewModel.SetSignCertificate(DefaultCertificate);

			return viewModel;
		}
	}
}
