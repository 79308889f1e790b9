/*
 * Asks the user to confirm a certificate request and collects the key settings for it. Handle
 * shows the request window with a view model built from the document and the crypto provider
 * informer. On confirmation it writes the chosen crypto provider and private key container name
 * back into the document, and it returns empty authorization info.
 */
using System;
using Lantevan.CustomBazinga.Pki.Template;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CryptoProviders;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;
using Lantevan.Lss.Logic.Implementation.Documents;
using Lss.UI.Visualization.CertificateRequestMessaging;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers
{
    public class CertificateRequestVisualHandler : VisualAuthorizerHandler<CertificateRequestDocument>
    {
        private readonly ICryptoProviderInformer cryptoProviderInformer;

        public CertificateRequestVisualHandler(IAppSettings appSettings, IDocumentViewerFactory documentViewerFactory, ICryptoProviderInformer cryptoProviderInformer) : base(appSettings, documentViewerFactory)
        {
            cryptoProviderInformer.AssertNotNull("cryptoProviderInformer");

            this.cryptoProviderInformer = cryptoProviderInformer;
        }

        public override AuthorizationInfo Handle(CertificateRequestDocument document)
        {
            var window = new CertificateRequestMessageWindow();
            var viewModel = new CertificateRequestMessageWindowViewModel(window, cryptoProviderInformer);
            viewModel.Initialize(document);

            window.DataContext = viewModel;
            window.ShowDialog();

            // A null dialog result, such as a window closed without an answer, counts as a refusal
            // and throws OperationCanceledException.
            var dialogResult = window.DialogResult ?? false;
            if (!dialogResult)
            {
                throw new OperationCanceledException("Операция выпуска сертификата отклонена пользователем.");
            }

            // Confirming without choosing a provider throws InvalidOperationException and leaves
            // the document unchanged.
            if (viewModel.SelectedCryptoProvider == null)
            {
                throw new InvalidOperationException("Пользователь не выбрал криптопровайдер.");
            }

            // These are set on the document itself, so the caller sees them after Handle returns.
            document.CryptoProvider = viewModel.SelectedCryptoProvider;
            document.PrivateKeyContainerName = viewModel.PrivateKeyContainerName;

            return AuthorizationInfo.Empty;
        }
    }
}
