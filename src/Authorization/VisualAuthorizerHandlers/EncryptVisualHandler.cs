/*
 * Shows a modal encryption window for a DocumentToEncrypt, listing the document's encryption
 * certificates in a grid. Handle builds and binds the view model and blocks on ShowDialog. It
 * returns AuthorizationInfo.Empty when the user approves and throws OperationCanceledException
 * when DialogResult is false or null.
 */
using System;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Encrypting;
using Lss.UI.Visualization.Encrypting.Views;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
	/// <summary>
	/// Предоставляет обработчику авторизации шифрования возможность визуального отображения данных об операции шифрования.
	/// </summary>
	public sealed class EncryptVisualHandler : VisualAuthorizerHandler<DocumentToEncrypt>
	{
		private readonly ICertificateVerifier certificateVerifier;

		public EncryptVisualHandler(
			IAppSettings appSettings,
			IDocumentViewerFactory documentViewerFactory, ICertificateVerifier certificateVerifier) : 
				base(appSettings, documentViewerFactory)
		{
			this.certificateVerifier = certificateVerifier;
		}

		public override AuthorizationInfo Handle(DocumentToEncrypt document)
		{
			var window = new EncryptWindow();
			// The window is handed to the view model as its IOperationAccessor, so it must exist
			// before the view model is built.
			var viewModel = CreateEncryptWindowViewModel(document, window);
		    window.DataContext = viewModel;
		    window.ShowDialog();

			var isApproved = window.DialogResult ?? false;
			if (!isApproved)
			{
				throw new OperationCanceledException("Операция шифрования отклонена пользователем.");
			}

			// Approval returns the empty result; unlike the signing handlers, no chosen
			// certificate is passed back.
			return AuthorizationInfo.Empty;
		}

		EncryptWindowViewModel CreateEncryptWindowViewModel(
			DocumentToEncrypt document,
			IOperationAccessor operationAccessor)
		{
			return new EncryptWindowViewModel(operationAccessor, certificateVerifier)
			{
				Certificates = new CertificatesGridViewModel(document.EncryptCertificates),
				DocumentInfo = CreateDocumentInfo(document)
			};
		}
	}
}
