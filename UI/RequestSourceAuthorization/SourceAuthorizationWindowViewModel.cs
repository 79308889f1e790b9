using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Authorization.ByPass;

namespace Lss.UI.Visualization.RequestSourceAuthorization
{
    /// <summary>
    /// Модель представления окна, в котором пользователь разрешает или запрещает сайту работать
    /// со службой.
    /// </summary>
    public sealed class SourceAuthorizationWindowViewModel : ViewModelBase
    {
        private const string UnknownSourceName = "неизвестный сайт";

        /// <summary>
        /// Создает модель представления окна авторизации источника запроса.
        /// </summary>
        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        public SourceAuthorizationWindowViewModel(IOperationAccessor operationAccessor)
            : base(operationAccessor)
        {
            SourceName = UnknownSourceName;
        }

        /// <summary>
        /// Запомнить ли решение для этого сайта.
        /// </summary>
        public bool SaveChoice { get; set; }

        /// <summary>
        /// Имя сайта, приславшего запрос.
        /// </summary>
        public string SourceName { get; private set; }

        /// <summary>
        /// Задает сайт, приславший запрос.
        /// </summary>
        /// <param name="website">Сайт.</param>
        public void SetSource(Website website)
        {
            SourceName = (website == null) || website.Host.IsNullOrWhiteSpace()
                ? UnknownSourceName
                : website.Host;
        }
    }
}
