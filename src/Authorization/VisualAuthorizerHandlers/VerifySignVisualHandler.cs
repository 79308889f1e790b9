/*
 * Shows a modal window listing the signatures found on a DocumentToVerifySign, with the document
 * info, for the user to review. The dialog result is not read, so Handle returns
 * AuthorizationInfo.Empty however the window is closed and throws no cancellation.
 */
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Signing;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
	/// <summary>
	/// Предоставляет обработчику авторизации проверки подписи возможность визуального отображения данных об операции проверки подписи.
	/// </summary>
	public sealed class VerifySignVisualHandler : VisualAuthorizerHandler<DocumentToVerifySign>
	{

		public VerifySignVisualHandler(IAppSettings appSettings, IDocumentViewerFactory documentViewerFactory) : 
				base(appSettings, documentViewerFactory)
		{
		}

		public override AuthorizationInfo Handle(DocumentToVerifySign document)
		{
			var window = new SignCheckWindow();
			// CreateSignCheckWindowViewModel takes the signature list as its own argument; here
			// that list is document.Signs.
			var viewModel = CreateSignCheckWindowViewModel(document, document.Signs, window);
		    window.DataContext = viewModel;
			window.ShowDialog();

			return AuthorizationInfo.Empty;
		}

		SignCheckWindowViewModel CreateSignCheckWindowViewModel(
			Logic.Documents.Document document,
			System.Collections.Generic.List<Contracts.Model.VerificationItem> signs,
			IOperationAccessor operationAccessor)
		{
			return new SignCheckWindowViewModel(operationAccessor)
			{
				DocumentInfo = CreateDocumentInfo(document),
				Signatures = CreateSignaturesViewModel(signs)
			};
		}
	}
}
