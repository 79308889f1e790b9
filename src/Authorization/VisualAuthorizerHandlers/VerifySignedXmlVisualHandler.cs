/*
 * Shows the signatures of a signed XML document for the user to inspect. Handle fills a
 * SignCheckWindow view model with the document info panel and a signatures grid built from
 * document.Signs, shows the window modally and returns empty authorization info whatever the
 * outcome.
 */
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lantevan.Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Signing;
using Lantevan.Lss.Logic.Documents;
using System.Collections.Generic;
using Lantevan.Lss.UI.Visualization.Signing.Views;
using Lantevan.Lss.Contracts.Model;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
    public sealed class VerifySignedXmlVisualHandler : VisualAuthorizerHandler<DocumentToVerifySignedXml>
    {
        public VerifySignedXmlVisualHandler(IAppSettings appSettings, IDocumentViewerFactory documentViewerFactory) : 
            base(appSettings, documentViewerFactory)
        {
        }

        public override AuthorizationInfo Handle(DocumentToVerifySignedXml document)
        {
            var window = new SignCheckWindow();
            // The window serves as the operation accessor for its own view model.
            var operationAccessor = window;

            SignCheckWindowViewModel viewModel = CreateSignCheckWindowViewModel(document, document.Signs, operationAccessor);

            window.DataContext = viewModel;
            window.ShowDialog();

            // The dialog result is never read, so closing the window does not cancel the
            // operation, unlike in the other handlers.
            return AuthorizationInfo.Empty;
        }

        private SignCheckWindowViewModel CreateSignCheckWindowViewModel(Document document, List<VerificationItem> signs,
                                                                        IOperationAccessor operationAccessor)
        {
            var viewModel = new SignCheckWindowViewModel(operationAccessor)
            {
                DocumentInfo = CreateDocumentInfo(document),
                Signatures = CreateSignaturesViewModel(signs)
            };
            return viewModel;
        }
    }
}
