using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.CryptoProviders;

namespace Lss.UI.Visualization.CertificateRequestMessaging
{
    /// <summary>
    /// Модель представления окна подтверждения запроса на сертификат.
    /// </summary>
    public sealed class CertificateRequestMessageWindowViewModel : ViewModelBase
    {
        private readonly ICryptoProviderInformer cryptoProviderInformer;
        private ICryptoProvider selectedCryptoProvider;
        private IPrivateKeyContainerName privateKeyContainerName;

        /// <summary>
        /// Создает модель представления окна запроса на сертификат.
        /// </summary>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        /// <param name="cryptoProviderInformer">Средство получения криптопровайдеров.</param>
        public CertificateRequestMessageWindowViewModel(IOperationAccessor operationAccessor, ICryptoProviderInformer cryptoProviderInformer)
            : base(operationAccessor)
        {
            cryptoProviderInformer.AssertNotNull("cryptoProviderInformer");
            this.cryptoProviderInformer = cryptoProviderInformer;

            CryptoProviders = new List<ICryptoProvider>();
        }

        /// <summary>
        /// Криптопровайдеры, из которых выбирает пользователь.
        /// </summary>
        public List<ICryptoProvider> CryptoProviders { get; private set; }

        /// <summary>
        /// Имя контейнера закрытого ключа в выбранном криптопровайдере.
        /// </summary>
        public IPrivateKeyContainerName PrivateKeyContainerName
        {
            get { return privateKeyContainerName; }
            private set
            {
                privateKeyContainerName = value;
                OnPropertyChanged("PrivateKeyContainerName");
            }
        }

        /// <summary>
        /// Выбранный криптопровайдер. При выборе имя контейнера закрытого ключа создается этим
        /// провайдером с прежним именем.
        /// </summary>
        public ICryptoProvider SelectedCryptoProvider
        {
            get { return selectedCryptoProvider; }
            set
            {
                selectedCryptoProvider = value;
                OnPropertyChanged("SelectedCryptoProvider");

                // The container keeps its name; its folder comes from the chosen provider. A name
                // is generated only when there is none yet.
                if (value != null)
                {
                    PrivateKeyContainerName = PrivateKeyContainerName == null
                        ? value.CreatePrivateKeyContainerName()
                        : value.CreatePrivateKeyContainerName(PrivateKeyContainerName);
                }
            }
        }

        /// <summary>
        /// Доверенное имя сайта, запросившего сертификат.
        /// </summary>
        public string SiteName { get; private set; }

        /// <summary>
        /// Данные о держателе сертификата, подготовленные для отображения.
        /// </summary>
        public string SubjectForUI { get; private set; }

        /// <summary>
        /// Заполняет модель данными запроса. Выбранным становится криптопровайдер запроса.
        /// </summary>
        /// <param name="initialData">Данные запроса на сертификат.</param>
        public void Initialize(ICertificateRequestInitialData initialData)
        {
            initialData.AssertNotNull("initialData");

            SiteName = initialData.SiteName;
            SubjectForUI = initialData.SubjectForUI;
            CryptoProviders = new List<ICryptoProvider>(cryptoProviderInformer.GetAll());
            PrivateKeyContainerName = initialData.PrivateKeyContainerName;
            SelectedCryptoProvider = FindInList(initialData.CryptoProvider);
        }

        private ICryptoProvider FindInList(ICryptoProvider cryptoProvider)
        {
            // A request without a provider starts with none chosen.
            if (cryptoProvider == null)
            {
                return null;
            }

            // The combo box selects an item of its own list, so the request's provider is matched
            // by name; a provider missing from the list is added to it.
            var result = CryptoProviders.FirstOrDefault(x => string.Equals(x.Name, cryptoProvider.Name, StringComparison.OrdinalIgnoreCase));
            if (result == null)
            {
                CryptoProviders.Insert(0, cryptoProvider);
                result = cryptoProvider;
            }

            return result;
        }

        protected override bool CanAccept()
        {
            // A request is confirmed only with a provider to create the key in.
            return SelectedCryptoProvider != null;
        }
    }
}
