/*
 * Runs the same confirmation flow as XML signing for SpecialSign01 documents, but with a fixed 550
 * by 300 window, its own title and the signatures panel hidden. Handle shows the SignWindow
 * modally and throws OperationCanceledException unless the user confirms. It then returns the
 * certificate held by the view model, which starts as the default certificate from settings.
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
    public sealed class SpecialSign01VisualHandler : VisualAuthorizerHandler<SpecialSign01Document>
    {
        private const string SpecialSignWindowTitle = "Специальная подпись документа";

        private readonly IDialogCertificateSelector dialogCertificateSelector;
        private readonly ICertificateVerifier certificateVerifier;

        public SpecialSign01VisualHandler(
            IAppSettings appSettings,
            IDocumentViewerFactory documentViewerFactory,
            IDialogCertificateSelector dialogCertificateSelector,
            ICertificateVerifier certificateVerifier) : base(appSettings, documentViewerFactory)
        {
            this.dialogCertificateSelector = dialogCertificateSelector;
            this.certificateVerifier = certificateVerifier;
        }

        public override AuthorizationInfo Handle(SpecialSign01Document document)
        {
            var window = new SignWindow();
            // The minimum and current sizes are set to the same values, so the window opens at 550
            // by 300 and cannot be shrunk below that.
            window.MinHeight = 300;
            window.Height = 300;
            window.MinWidth = 550;
            window.Width = 550;

            var viewModel = CreateSignWindowViewModel(document, window);

            window.DataContext = viewModel;
            window.ShowDialog();

            var dialogResult = window.DialogResult ?? false;

            if (!dialogResult)
            {
                throw new OperationCanceledException("Операция подписи отклонена пользователем.");
            }

            // The certificate is read after the dialog closes, so it is the one in the view model
            // at confirmation.
            return new AuthorizationInfo(viewModel.CertificateInfo.Certificate);
        }

        private SignWindowViewModel CreateSignWindowViewModel(Document document, IOperationAccessor operationAccessor)
        {
            var viewModel = new SignWindowViewModel(dialogCertificateSelector, operationAccessor, certificateVerifier);
            viewModel.SetSignCertificate(DefaultCertificate);
            viewModel.Title = SpecialSignWindowTitle;
            // Hides the signatures panel for this document kind; the XML signing handler leaves
            // this flag untouched.
            viewModel.Signatures.HideSignaturesPanel = true;
            viewModel.DocumentInfo = CreateDocumentInfo(document);
            return viewModel;
        }
    }
}
