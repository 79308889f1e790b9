/*
 * Authorizes a request by the website it comes from, without showing the document. Authorize reads
 * the current website into a field, checks the ban list and then the allow list, and shows a
 * dialog only for sites on neither list; the answer may be stored in the book. The fields
 * isAuthorized, saveChoice and website carry state between these private steps, so the steps must
 * run in this order. Once the request passes, it returns authorization info holding the document's
 * sign certificate when the document has one.
 */
using System;
using System.Windows;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Authorization;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.Documents;
using Lss.UI.Visualization.Documents.Views;
using Lss.UI.Visualization.RequestSourceAuthorization;
using Lantevan.Lss.Common.DotNet4Emulation;

namespace Lantevan.Lss.Logic.Implementation.Authorization
{
    /// <summary>
    /// Авторизует клиента. В случае необходимости отображает диалоговое окно авторизации.
    /// </summary>
    public class ByPassAuthorizer : IAuthorizer
    {
        private readonly ICertificateStore certificateStore;
        private readonly IWebsiteProvider websiteProvider;
        private readonly IWebsitesBypassBook websitesBypassBook;

        private bool isAuthorized;
        private bool saveChoice;
        private Website website;

        public ByPassAuthorizer(IWebsiteProvider websiteProvider, IWebsitesBypassBook websitesBypassBook,
                                ICertificateStore certificateStore)
        {
            this.websiteProvider = websiteProvider;
            this.websitesBypassBook = websitesBypassBook;
            this.certificateStore = certificateStore;
        }

        /// <summary>
        /// Выполняет авторизацию клиента.
        /// </summary>
        public AuthorizationInfo Authorize(Document document)
        {
            // Must run first, because every later step reads the website field set here.
            ReadWebsite();
            AuthorizeRequest();
            return GetAuthorizationInfo(document);
        }

        private void AuthorizeRequest()
        {
            // A banned site throws OperationCanceledException before the allow list is consulted,
            // so a site on both lists is rejected.
            ThrowIfInBlackList();

            if (IsInWhiteList())
            {
                return;
            }

            // Only reached for a site on neither list. The choice is saved before the final throw,
            // so a refusal with the save option set still adds the site to the ban list.
            ShowAuthorizationDialog();
            SaveChoiceIfRequired();
            ThrowIfNotAuthorized();
        }

        private AuthorizationInfo CreateInfoWithCertificate(IDocumentWithSignCertificate document)
        {
            // Looks up the certificate by the document's base64 sign certificate among
            // certificates with a private key, and wraps the result as found.
            var certificate = certificateStore.FindCertificateWithPrivateKey(document.SignCertificateBase64);
            return new AuthorizationInfo(certificate);
        }

        private AuthorizationInfo GetAuthorizationInfo(Document document)
        {
            var documentWithSignCertificate = document as IDocumentWithSignCertificate;
            if (documentWithSignCertificate != null)
            {
                return CreateInfoWithCertificate(documentWithSignCertificate);
            }

            // Documents that carry no sign certificate get empty info.
            return AuthorizationInfo.Empty;
        }

        private bool IsInWhiteList()
        {
            return websitesBypassBook.IsAllowed(website);
        }

        private void ReadWebsite()
        {
            website = websiteProvider.GetCurrentWebsite();
        }

        private void SaveChoiceIfRequired()
        {
            if (!saveChoice)
            {
                return;
            }

            SaveInBook();
        }

        /// <summary>
        /// With saveChoice set, an approved site goes to the allow list and a refused one to the
        /// ban list, so later requests from that site skip the dialog.
        /// </summary>
        private void SaveInBook()
        {
            if (isAuthorized)
            {
                websitesBypassBook.AddToAllowed(website);
                return;
            }

            websitesBypassBook.AddToBanned(website);
        }

        private void ShowAuthorizationDialog()
        {
            var uiWindow = new SourceAuthorizationWindow();
            var uiViewModel = new SourceAuthorizationWindowViewModel(uiWindow);
            uiViewModel.SetSource(website);

            uiWindow.DataContext = uiViewModel;
            uiWindow.ShowDialog();

            saveChoice = uiViewModel.SaveChoice;
            // A dialog closed without a result (null DialogResult) counts as a refusal.
            isAuthorized = uiWindow.DialogResult ?? false;
        }

        private void ThrowIfInBlackList()
        {
            bool isBanned = websitesBypassBook.IsBanned(website);
            if (!isBanned)
            {
                return;
            }

            // Cleared so that the following check always throws for a banned site.
            isAuthorized = false;
            ThrowIfNotAuthorized();
        }

        private void ThrowIfNotAuthorized()
        {
            if (isAuthorized)
            {
                return;
            }

            throw new OperationCanceledException("Операция отменена пользователем.");
        }
    }
}
