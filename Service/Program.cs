/*
 * Starts the service as a console process. It builds the Unity-backed container, applies the
 * license to the site lists, clears temporary storage, and hosts LssService at the ServiceUrl from
 * app settings until Enter is pressed. CreateContainer must run first, because ApplyLicense and
 * the host both resolve from it. The bypass book and the website filter are singletons that share
 * one UriFilter, so the sites the license gives them apply to every request.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Xml;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Authorization;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.CertificateCreation;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.CryptoProviders;
using Lantevan.Lss.Logic.DocumentView;
using Lantevan.Lss.Logic.Implementation;
using Lantevan.Lss.Logic.Implementation.Authorization;
using Lantevan.Lss.Logic.Implementation.Authorization.ByPass;
using Lantevan.Lss.Logic.Implementation.CertificateCreation;
using Lantevan.Lss.Logic.Implementation.Configurations;
using Lantevan.Lss.Logic.Implementation.Cryptography;
using Lantevan.Lss.Logic.Implementation.CryptoProviders;
using Lantevan.Lss.Logic.Implementation.DocumentView;
using Lantevan.Lss.Logic.Implementation.Locking;
using Lantevan.Lss.Logic.Locking;
using Lss.Logic.Implementation;
using NLog;
using Unity;

namespace Lantevan.Lss.Service
{
    /// <summary>
    /// Запуск службы Lss.
    /// </summary>
    public static class Program
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static void Main()
        {
            DIContainer container = CreateContainer();
            // The license is applied before the host opens, so the first request already sees the
            // site lists, or their absence.
            ApplyLicense(container);
            // Clearing happens before the host opens, so it cannot remove a folder created by a
            // request.
            container.Resolve<ITempFileStorage>().Clear();

            // A missing ServiceUrl setting yields null, and the Uri constructor then throws
            // ArgumentNullException before anything is hosted.
            var address = new Uri(ConfigurationManager.AppSettings["ServiceUrl"]);
            using (WebServiceHost host = CreateHost(container, address))
            {
                host.Open();
                logger.Info("Служба Lss слушает {0}. Enter завершает работу.", address);
                // The host lives until ReadLine returns; disposing it closes the listener.
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Создает контейнер со всеми службами приложения.
        /// </summary>
        public static DIContainer CreateContainer()
        {
            var unityContainer = new UnityContainer();
            DIContainer container = new UnityDIContainer(unityContainer);
            // The container registers itself so that types resolved from it can receive
            // DIContainer as a dependency.
            container.RegisterInstance(typeof(DIContainer), container, InstanceLifeTime.Singleton);

            // These pairs use the lifetime that UnityDIContainer gives to Register. Only the
            // instances below are declared Singleton.
            container.Register(typeof(IAppSettings), typeof(AppSettings));
            container.Register(typeof(ICertificateStore), typeof(CertificateStore));
            container.Register(typeof(IAuthorizerFactory), typeof(AuthorizerFactory));
            container.Register(typeof(IWebsiteProvider), typeof(WcfWebsiteProvider));
            container.Register(typeof(ICertificateRequestStore), typeof(CertificateRequestStore));
            container.Register(typeof(ICryptoProviderInformer), typeof(CryptoProviderInformer));
            container.Register(typeof(ICertificateVerifier), typeof(CertificateVerifier));
            container.Register(typeof(IDecryptor), typeof(Decryptor));
            container.Register(typeof(IEncryptor), typeof(Encryptor));
            container.Register(typeof(IHasher), typeof(Hasher));
            container.Register(typeof(ISignatureVerifier), typeof(SignatureVerifier));
            container.Register(typeof(ISigner), typeof(Signer));
            container.Register(typeof(ITimeStampService), typeof(TimeStampService));
            container.Register(typeof(IDocumentViewerFactory), typeof(DocumentViewerFactory));
            container.Register(typeof(IFileExtensionChecker), typeof(FileExtensionChecker));
            container.Register(typeof(IFileSystem), typeof(FileSystem));
            container.Register(typeof(ITempFileStorage), typeof(TempFileStorage));
            container.Register(typeof(ILockPolicy), typeof(ManyWindowLockPolicy));
            container.Register(typeof(ILocker), typeof(Locker));

            // A single UriFilter instance is shared by the bypass book and the website filter.
            var uriFilter = new UriFilter();
            container.RegisterInstance(typeof(IWebsitesBypassBook), new WebsitesBypassBook(uriFilter), InstanceLifeTime.Singleton);
            // Resolving IWebsiteProvider here needs its registration above and creates it at
            // startup, not at the first request.
            container.RegisterInstance(typeof(IWebsiteFilter),
                new WebsiteFilter(container.Resolve<IWebsiteProvider>(), uriFilter, DateTime.MaxValue), InstanceLifeTime.Singleton);
            // Created on first use: the selector holds a WPF window, which a host without WPF cannot load.
            unityContainer.RegisterSingleton<IDialogCertificateSelector, DialogCertificateSelector>();
            return container;
        }

        /// <summary>
        /// Проверяет подпись лицензии и передает ее сайты списку обхода и фильтру. Без действующей
        /// лицензии служба работает без лицензированных сайтов.
        /// </summary>
        public static void ApplyLicense(DIContainer container)
        {
            try
            {
                // The signature is checked first; if it throws, no sites reach the bypass book or
                // the filter.
                container.Resolve<LicenseConfigurationChecker>().VerifySignature();
                var sites = container.Resolve<LicenseConfigurationLoader>().Load().GetSites();
                // The same site list feeds both the bypass domains and the filter's white list.
                container.Resolve<IWebsitesBypassBook>().InitializeBypassDomains(sites);
                container.Resolve<IWebsiteFilter>().InitializeWhiteListDomains(sites);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so startup continues. Steps that already ran
                // stay done: if the filter call throws, the bypass book still holds the sites.
                logger.Error(ex, "Лицензия не принята; лицензированных сайтов нет.");
            }
        }

        /// <summary>
        /// Создает веб-службу по указанному адресу.
        /// </summary>
        public static WebServiceHost CreateHost(DIContainer container, Uri address)
        {
            // A ready service instance is passed, which WCF accepts only because LssService
            // declares InstanceContextMode.Single.
            var host = new WebServiceHost(new LssService(container), address);
            // The received-size limit and reader quotas are raised to their maximums, so large
            // documents in task bodies are not rejected by the default limits.
            var binding = new WebHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
            // An empty relative address puts the operations directly under the base address.
            // ErrorMessageBehavior derives from WebHttpBehavior, so it also provides the web
            // dispatch that matches the UriTemplates.
            host.AddServiceEndpoint(typeof(ILssService), binding, string.Empty).Behaviors.Add(new ErrorMessageBehavior());
            return host;
        }
    }
}
