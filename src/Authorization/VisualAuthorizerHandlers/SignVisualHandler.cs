/*
 * Shows a modal signing window for a DocumentToSign and returns the certificate the user signs
 * with. The view model is built with the certificate selector and verifier, and starts with the
 * base class's DefaultCertificate as the choice. It also gets a fixed title, the document info and
 * the existing signatures. A false or null DialogResult throws OperationCanceledException instead
 * of returning.
 */
using System;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lantevan.Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Signing;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
	/// <summary>
	/// Предоставляет обработчику авторизации подписания возможность визуального отображения данных об операции подписи.
	/// </summary>
	public sealed class SignVisualHandler : VisualAuthorizerHandler<DocumentToSign>
	{
		private readonly ICertificateVerifier certificateVerifier;
		private readonly IDialogCertificateSelector dialogCertificateSelector;

		public SignVisualHandler(
			IAppSettings appSettings,
			IDocumentViewerFactory documentViewerFactory,
			IDialogCertificateSelector dialogCertificateSelector,
			ICertificateVerifier certificateVerifier) :
				base(appSettings, documentViewerFactory)
		{
			this.dialogCertificateSelector = dialogCertificateSelector;
			this.certificateVerifier = certificateVerifier;
		}

		public override AuthorizationInfo Handle(DocumentToSign document)
		{
			var window = new SignWindow();
			// The window is passed in as the view model's IOperationAccessor before it is bound as
			// the data context.
			var viewModel = CreateSignWindowViewModel(document, window);
            window.DataContext = viewModel;
		    window.ShowDialog();

			var isApproved = window.DialogResult ?? false;
			if (!isApproved)
			{
				throw new OperationCanceledException("Операция подписи отклонена пользователем.");
			}

			// The certificate is taken from the view model after the dialog closes, so it is the
			// one selected at that moment, not necessarily DefaultCertificate.
			return new AuthorizationInfo(viewModel.CertificateInfo.Certificate);
		}

		SignWindowViewModel CreateSignWindowViewModel(
			DocumentToSign document,
			IOperationAccessor operationAccessor)
		{
			var viewModel = new SignWindowViewModel(dialogCertificateSelector, operationAccessor, certificateVerifier);
			viewModel.SetSignCertificate(DefaultCertificate);
			viewModel.Title = "Подписание документа";
			viewModel.DocumentInfo = CreateDocumentInfo(document);
			viewModel.Signatures = CreateSignaturesViewModel(document.ExistingSigns);
			return viewModel;
		}
	}
}
