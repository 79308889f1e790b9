using System.ComponentModel;
using System.Windows.Input;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization
{
    /// <summary>
    /// Основа моделей представления окон: команды подтверждения и отмены, которые сообщают решение
    /// пользователя окну, и уведомление об изменении свойств.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private readonly IOperationAccessor operationAccessor;

        /// <param name="operationAccessor">Окно, которому сообщается решение пользователя.</param>
        protected ViewModelBase(IOperationAccessor operationAccessor)
        {
            operationAccessor.AssertNotNull("operationAccessor");

            this.operationAccessor = operationAccessor;
            AcceptCommand = new RelayCommand(() => this.operationAccessor.DialogResult = true, CanAccept);
            CancelCommand = new RelayCommand(() => this.operationAccessor.DialogResult = false);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand AcceptCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Можно ли подтвердить операцию.
        /// </summary>
        protected virtual bool CanAccept()
        {
            return true;
        }

        /// <summary>
        /// Сообщает об изменении свойства и заставляет WPF перепроверить доступность команд
        /// (например, кнопки подтверждения после выбора сертификата).
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

            CommandManager.InvalidateRequerySuggested();
        }
    }
}
