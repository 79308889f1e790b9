using System.ComponentModel;
using System.Windows.Input;

namespace Lss.UI.Visualization
{
    /// <summary>
    /// Основа моделей представления, значения которых меняются, пока окно открыто.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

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
