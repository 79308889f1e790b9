/*
 * Base class for handlers that show a confirmation window for one document type T and return the
 * authorization info to sign with. Subclasses build their view models from the shared helpers.
 * These give a document info panel, using a viewer chosen by the document's view descriptor, and a
 * signatures grid built from verification items.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Documents;
using Lantevan.Lss.Logic.DocumentView;
using Lss.UI.Visualization.Documents.Views;
using Lss.UI.Visualization.Signing.Views;
using Lantevan.Lss.UI.Visualization.Signing.Views;
using Lantevan.Lss.Contracts.Model;

namespace Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base
{
    public abstract class VisualAuthorizerHandler<T>
    {
        private readonly IAppSettings appSettings;
        private readonly IDocumentViewerFactory documentViewerFactory;

        protected VisualAuthorizerHandler(IAppSettings appSettings, IDocumentViewerFactory documentViewerFactory)
        {
            this.appSettings = appSettings;
            this.documentViewerFactory = documentViewerFactory;
        }

        /// <summary>
        /// Read from the settings on each access; signing handlers use it as the preselected
        /// certificate.
        /// </summary>
        protected X509Certificate2 DefaultCertificate
        {
            get { return appSettings.DefaultCertificate; }
        }

        /// <summary>
        /// Обрабатывает указанный документ.
        /// </summary>
        /// <param name="document">Документ.</param>
        /// <returns>Информация об авторизации, если требуется подписание.</returns>
        public abstract AuthorizationInfo Handle(T document);

        /// <summary>
        /// A new viewer is created on each call from the document's view descriptor, and the
        /// document is then set on the view model that wraps it.
        /// </summary>
        protected DocumentInfoViewModel CreateDocumentInfo(Document document)
        {
            IDocumentViewer documentViewer = documentViewerFactory.Create(document.ViewDescriptor);
            var result = new DocumentInfoViewModel(documentViewer);
            result.SetDocument(document);
            return result;
        }

        protected SignaturesGridViewModel CreateSignaturesViewModel(List<VerificationItem> signs)
        {
            var signatures = GetSignaturesViewModelsIterative(signs);
            var result = new SignaturesGridViewModel()
            {
                Signs = signatures
            };
            return result;
        }

        private static List<SignatureRowViewModel> GetSignaturesViewModelsIterative(List<VerificationItem> signs)
        {
            // Null and empty lists both give an empty list, so the grid of an unsigned document
            // has no rows rather than null.
            if ((signs == null) || (signs.Count == 0))
            {
                return new List<SignatureRowViewModel>();
            }

            var result = new List<SignatureRowViewModel>();

            foreach (var sign in signs)
            {
                // Each row takes the certificate and its CN. A signature shows as valid only when
                // both the signature and its certificate are valid, so a correct signature under
                // an invalid certificate shows as invalid. Co-signs are built recursively by this
                // same method, so nested co-signatures become nested rows.
                var model = new SignatureRowViewModel
                {
                    Certificate = sign.CertificateInfo.Certificate,
                    CertCommonName = sign.CertificateInfo.Certificate.GetSubjectAttribute("CN"),
                    IsCertValid = sign.CertificateInfo.IsValid,
                    IsSignValid = sign.IsSignValid && sign.CertificateInfo.IsValid,
                    CoSignatures = GetSignaturesViewModelsIterative(sign.CoSigns)
                };
                result.Add(model);
            }

            return result;
        }
    }
}
