using System.Windows.Input;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;
using Lantevan.Lss.UI.Visualization.Signing.Views;
using Lss.UI.Visualization.Documents.Views;

namespace Lss.UI.Visualization.Signing
{
    /// <summary>
    /// Модель представления окна результатов проверки подписи.
    /// </summary>
    public sealed class SignCheckWindowViewModel
    {
        private readonly IOperationAccessor operationAccessor;

        /// <summary>
        /// Создает модель представления окна результатов проверки подписи.
        /// </summary>
        /// <param name="operationAccessor">Окно, которое закрывается по команде.</param>
        public SignCheckWindowViewModel(IOperationAccessor operationAccessor)
        {
            operationAccessor.AssertNotNull("operationAccessor");

            this.operationAccessor = operationAccessor;

            Signatures = new SignaturesGridViewModel();
            CloseCommand = new RelayCommand(() => this.operationAccessor.DialogResult = true);
        }

        /// <summary>
        /// Команда закрытия окна: пользователь ознакомился с результатом.
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Проверенный документ.
        /// </summary>
        public DocumentInfoViewModel DocumentInfo { get; set; }

        /// <summary>
        /// Подписи документа и результаты их проверки.
        /// </summary>
        public SignaturesGridViewModel Signatures { get; set; }
    }
}
