/*
 * Shows a modal decryption window for a DocumentToDecrypt and turns the user's answer into an
 * authorization result. Handle builds the view model from the document's decryption certificate
 * and document info, binds it, and blocks on ShowDialog. It then returns AuthorizationInfo.Empty
 * on approval or throws OperationCanceledException.
 */
using System;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Encrypting;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
	/// <summary>
	/// Предоставляет обработчику авторизации расшифрования возможность визуального отображения данных об операции расшифрования.
	/// </summary>
	public sealed class DecryptVisualHandler : VisualAuthorizerHandler<DocumentToDecrypt>
	{
		private readonly ICertificateVerifier certificateVerifier;

		public DecryptVisualHandler(
			IAppSettings appSettings,
			IDocumentViewerFactory documentViewerFactory, ICertificateVerifier certificateVerifier) :
				base(appSettings, documentViewerFactory)
		{
			this.certificateVerifier = certificateVerifier;
		}

		public override AuthorizationInfo Handle(DocumentToDecrypt document)
		{
			var window = new DecryptWindow();
			var viewModel = CreateDecryptWindowViewModel(document, window);
		    // The data context is set before ShowDialog, which blocks until the window closes, so
		    // the window opens with the document data already bound.
		    window.DataContext = viewModel;
		    window.ShowDialog();

			// A null DialogResult is treated the same as false.
			var isApproved = window.DialogResult ?? false;
			if (!isApproved)
			{
				throw new OperationCanceledException("Операция расшифрования отклонена пользователем.");
			}

			return AuthorizationInfo.Empty;
		}

		DecryptWindowViewModel CreateDecryptWindowViewModel(
			DocumentToDecrypt document,
			IOperationAccessor operationAccessor)
		{
			// The window itself is passed as the IOperationAccessor, so the view model receives
			// the window that shows it.
			return new DecryptWindowViewModel(document.GetDecryptCertificate(), operationAccessor, certificateVerifier)
			{
				DocumentInfo = CreateDocumentInfo(document)
			};
		}
	}
}
