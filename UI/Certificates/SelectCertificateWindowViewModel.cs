using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.Certificates
{
    /// <summary>
    /// Модель представления окна выбора сертификата.
    /// </summary>
    public sealed class SelectCertificateWindowViewModel : ViewModelBase
    {
        private readonly IAppSettings appSettings;

        /// <summary>
        /// Создает модель представления окна выбора сертификата.
        /// </summary>
        /// <param name="appSettings">Параметры работы приложения (сертификат по умолчанию).</param>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        public SelectCertificateWindowViewModel(IAppSettings appSettings, IOperationAccessor operationAccessor)
            : base(operationAccessor)
        {
            appSettings.AssertNotNull("appSettings");

            this.appSettings = appSettings;

            Certificates = new List<X509Certificate2>();
        }

        /// <summary>
        /// Сертификаты, из которых выбирает пользователь.
        /// </summary>
        public List<X509Certificate2> Certificates { get; private set; }

        /// <summary>
        /// Выбранный сертификат.
        /// </summary>
        public X509Certificate2 SelectedCertificate { get; set; }

        /// <summary>
        /// Показывать ли опцию "использовать по умолчанию".
        /// </summary>
        public bool ShowUseDefaultOption { get; set; }

        /// <summary>
        /// Отметил ли пользователь опцию "использовать по умолчанию".
        /// </summary>
        public bool UseAsDefault { get; set; }

        /// <summary>
        /// Задает сертификаты, из которых выбирает пользователь.
        /// </summary>
        /// <param name="certificates">Сертификаты.</param>
        public void SetCertificates(X509Certificate2Collection certificates)
        {
            certificates.AssertNotNull("certificates");

            Certificates = certificates.Cast<X509Certificate2>().ToList();
        }

        /// <summary>
        /// Возвращает выбранный сертификат. Если пользователь отметил опцию "использовать по
        /// умолчанию", сохраняет его как сертификат по умолчанию.
        /// </summary>
        /// <returns>Выбранный сертификат или null, если ничего не выбрано.</returns>
        public X509Certificate2 GetSelectedCertificate()
        {
            var certificate = SelectedCertificate;

            // The option counts only where it was shown, and only for an actual choice.
            if ((certificate != null) && ShowUseDefaultOption && UseAsDefault)
            {
                appSettings.DefaultCertificate = certificate;
            }

            return certificate;
        }

        protected override bool CanAccept()
        {
            return SelectedCertificate != null;
        }
    }
}
