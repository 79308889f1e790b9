/*
 * Asks the user to confirm decrypting a document and checking its signatures. Handle builds a view
 * model holding the document info panel, the signatures grid for document.Signs and the document's
 * decryption certificate, binds it to a DecryptAndVerifyWindow and shows it modally. The window
 * itself serves as the operation accessor the view model receives. Confirmation returns empty
 * authorization info; any other result throws OperationCanceledException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.Certificates.Views;
using Lss.UI.Visualization.DecryptAndVerify;
using Lantevan.Lss.UI.Visualization.Signing.Views;
using Lantevan.Lss.Contracts.Model;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
    /// <summary>
    /// Предоставляет объект для отображения окна подтверждения выполнения 
    /// операции расшифрования и проверки подписи.
    /// </summary>
    public sealed class DecryptAndVerifyVisualHandler : VisualAuthorizerHandler<DocumentToDecryptAndVerify>
    {
        private readonly ICertificateVerifier certificateVerifier;

        public DecryptAndVerifyVisualHandler(
            IAppSettings appSettings,
            IDocumentViewerFactory documentViewerFactory,
            ICertificateVerifier certificateVerifier) : base(appSettings, documentViewerFactory)
        {
            this.certificateVerifier = certificateVerifier;
        }

        public override AuthorizationInfo Handle(DocumentToDecryptAndVerify document)
        {
            var window = new DecryptAndVerifyWindow();
            var viewModel = CreateViewModel(document, window);

            window.DataContext = viewModel;
            window.ShowDialog();

            // A null result, such as a window closed without an answer, counts as a refusal.
            var dialogResult = window.DialogResult ?? false;
            if (!dialogResult)
            {
                throw new OperationCanceledException("Операция расшифрования и проверки подписи отклонена пользователем.");
            }

            // Empty info is returned because this handler only gates the operation; the
            // certificate shown is taken from the document and is not chosen by the user.
            return AuthorizationInfo.Empty;
        }

        [SuppressMessage("Microsoft.Design", "CA1062: MicrosoftDesignRuleIdentifiers.ValidateArgumentsOfPublicMethods",
            Justification = "Предоставляется методом Handle")]
        private DecryptAndVerifyWindowViewModel CreateViewModel(DocumentToDecryptAndVerify document, IOperationAccessor operationAccessor)
        {
            // Signs may be null or empty, and the grid then has no rows; the certificate verifier
            // goes to the window view model.
            var result = new DecryptAndVerifyWindowViewModel(operationAccessor, certificateVerifier)
            {
                DocumentInfo = CreateDocumentInfo(document),
                Signs = CreateSignaturesViewModel(document.Signs),
                CertificateInfo = new CertificateInfoViewModel(document.GetDecryptCertificate(), true,Headers.DecryptCertificate)
            };

            return result;
        }
    }
}
