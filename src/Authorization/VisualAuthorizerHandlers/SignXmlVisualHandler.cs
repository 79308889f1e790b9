/*
 * Lets the user confirm signing an XML document with a certificate. Handle shows a SignWindow
 * whose view model starts with the default certificate from settings, the title constant and the
 * document info panel, and also holds the dialog certificate selector and the verifier. On
 * confirmation it returns the certificate the view model holds at that moment; otherwise it throws
 * OperationCanceledException.
 */
using System;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Documents;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lantevan.Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Signing;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
    public class SignXmlVisualHandler : VisualAuthorizerHandler<DocumentToSignXml>
    {
        private const string SignXmlWindowTitle = "Подписание Xml документа";
        private const string SignXmlOperationDeclined = "Операция подписи Xml отклонена пользователем.";

        private readonly IDialogCertificateSelector dialogCertificateSelector;
        private readonly ICertificateVerifier certificateVerifier;

        public SignXmlVisualHandler(
            IAppSettings appSettings, 
            IDocumentViewerFactory documentViewerFactory,
            IDialogCertificateSelector dialogCertificateSelector,
            ICertificateVerifier certificateVerifier) : base(appSettings, documentViewerFactory)
        {
            this.dialogCertificateSelector = dialogCertificateSelector;
            this.certificateVerifier = certificateVerifier;
        }

        public override AuthorizationInfo Handle(DocumentToSignXml document)
        {
            var window = new SignWindow();
            var viewModel = CreateSignWindowViewModel(document, window);

            window.DataContext = viewModel;
            window.ShowDialog();

            // A null result, such as a window closed without an answer, counts as a refusal.
            var dialogResult = window.DialogResult ?? false;

            if (!dialogResult)
            {
                throw new OperationCanceledException(SignXmlOperationDeclined);
            }

            // The certificate is read after the dialog closes, so the value returned is the one in
            // the view model at confirmation and may differ from the default.
            return new AuthorizationInfo(viewModel.CertificateInfo.Certificate);
        }

        private SignWindowViewModel CreateSignWindowViewModel(Document document, IOperationAccessor operationAccessor)
        {
            var viewModel = new SignWindowViewModel(dialogCertificateSelector, operationAccessor, certificateVerifier);
            // Preselects the certificate from settings; the lookup is made afresh each time a
            // window is prepared.
            viewModel.SetSignCertificate(DefaultCertificate);
            viewModel.Title = SignXmlWindowTitle;
            viewModel.DocumentInfo = CreateDocumentInfo(document);
            return viewModel;
        }
    }
}
