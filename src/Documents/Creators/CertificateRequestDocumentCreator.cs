namespace Lantevan.Lss.Logic.Implementation.Documents.Creators
{
    using System;

    using Nelibur.Sword.Extensions;

    using NLog;

    using Common;
    using Contracts.Tasks;
    using Common.Extensions;
    using Logic.Authorization.ByPass;
    using Logic.CryptoProviders;
    using Logic.Implementation.Properties;

    /// <summary>
    /// Средство создания документов запроса на сертификат.
    /// </summary>
    public class CertificateRequestDocumentCreator
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="distinguishedNameParser">Анализатор различ.</param>
        /// <param name="websiteProvider">Поставщик данных о сайте.</param>
        /// <param name="cryptoProviderInformer">Cредство получения информации о криптографических провайдерах.</param>
        public CertificateRequestDocumentCreator(DistinguishedNameParser distinguishedNameParser,
                                                 IWebsiteProvider websiteProvider,
                                                 ICryptoProviderInformer cryptoProviderInformer)
        {
            // All dependencies are checked up front, so a wiring error fails at construction
            // rather than on the first request.
            distinguishedNameParser.AssertNotNull("distinguishedNameParser");
            websiteProvider.AssertNotNull("websiteProvider");
            cryptoProviderInformer.AssertNotNull("cryptoProviderInformer");

            this.distinguishedNameParser = distinguishedNameParser;
            this.websiteProvider = websiteProvider;
            this.cryptoProviderInformer = cryptoProviderInformer;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Создает документ для запроса на сертификат.
        /// </summary>
        /// <param name="task">Задача для запроса нового сертификата.</param>
        /// <returns>Документ для запроса на сертификат.</returns>
        public CertificateRequestDocument Create(CreateCertificateRequestTask task)
        {
            // Validation runs before any parsing, so the parser calls below only ever see a
            // subject that has passed Validate.
            this.Validate(task);

            var document = new CertificateRequestDocument(task.RequestId)
            {
                ExtendedKeyUsages = task.ExtendedKeyUsages ?? new System.Collections.Generic.List<string>(), 
                Subject = task.Subject,
                SubjectForUI = this.distinguishedNameParser.FormatForUI(task.Subject),
                CommonName = this.distinguishedNameParser.GetCommonName(task.Subject),
                SiteName = this.websiteProvider.GetCurrentWebsite().Host,
                ByPassVisualization = task.ByPassVisualization
            };

            // This runs after ByPassVisualization is set, because that flag chooses which provider
            // is used.
            this.FillCryptoProvider(document);

            return document;
        }

        #endregion

        #region Methods
        private void FillCryptoProvider(CertificateRequestDocument document)
        {
            // Without visualization a known GOST provider is required and its absence throws; with
            // visualization the default provider is used, and may be empty.
            var cryptoProvider = document.ByPassVisualization
                                     ? this.GetFirstKnownGostProviderOrThrow()
                                     : this.cryptoProviderInformer.GetDefaultCryptoProvider();

            // If the option is empty, both CryptoProvider and PrivateKeyContainerName stay unset.
            cryptoProvider.Do(x =>
                {
                    document.CryptoProvider = x;
                    document.PrivateKeyContainerName = x.CreatePrivateKeyContainerName();
                });
        }


        /// <summary>
        /// The Option is returned only for the same shape as the other branch; after ThrowOnEmpty
        /// it is never empty.
        /// </summary>
        private Nelibur.Sword.DataStructures.Option<ICryptoProvider> GetFirstKnownGostProviderOrThrow()
        {
            var cryptoProviderOption = this.cryptoProviderInformer
                .GetFirstKnownGostProvider()
                .ThrowOnEmpty(() => new InvalidOperationException(ErrorMessages.CryptoProviderForByPassNotFound));
            return cryptoProviderOption;
        }

        /// <summary>
        /// Выполняет проверку параметров.
        /// </summary>
        /// <param name="task">Задача на создание запроса сертификата.</param>
        /// <exception cref="ArgumentNullException"><paramref name="task"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="task"/> does not pass one or more validity checks.</exception>
        private void Validate(CreateCertificateRequestTask task)
        {
            task.AssertNotNull("task");

            this.ValidateSubject(task.Subject);
        }

        /// <summary>
        /// Проверяет задачу.
        /// </summary>
        /// <param name="subject">Различаемое имя.</param>
        /// <exception cref="ArgumentException">Невалидное значение атрибута Subject.
        /// Значение атрибута Subject должно быть задано и иметь коректный формат.</exception>
        private void ValidateSubject(string subject)
        {
            // A blank subject is rejected with its own message before the parser is reached.
            if (subject.IsNullOrWhiteSpace())
            {
                throw new ArgumentException("Не задано поле Subject.", "subject");
            }

            try
            {
                // Any parser exception is logged with its cause and rethrown as ArgumentException,
                // so callers see a single exception type for a bad subject.
                this.distinguishedNameParser.Validate(subject);
            }
            catch (Exception ex)
            {
                var message = string.Format("Поле Subject со значением \"{0}\" задано некорректно.", subject);
                logger.Error(message, ex);

                throw new ArgumentException(message, "subject");
            }
        }

        static private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Анализатор различных имен.
        /// </summary>
        private readonly DistinguishedNameParser distinguishedNameParser;

        /// <summary>
        /// Поставщик данных о сайте.
        /// </summary>
        private readonly IWebsiteProvider websiteProvider;

        /// <summary>
        /// Cредство получения информации о криптографических провайдерах.
        /// </summary>
        private readonly ICryptoProviderInformer cryptoProviderInformer;

        #endregion
    }
}
