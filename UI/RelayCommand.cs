using System;
using System.Windows.Input;
using Lantevan.Lss.Common.Extensions;

namespace Lss.UI.Visualization
{
    /// <summary>
    /// Команда, которая выполняет переданное действие.
    /// </summary>
    public sealed class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        /// <summary>
        /// Создает команду.
        /// </summary>
        /// <param name="execute">Выполняемое действие.</param>
        /// <param name="canExecute">Условие доступности команды; null - команда доступна всегда.</param>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            execute.AssertNotNull("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// WPF перепроверяет доступность команды при вводе пользователя и по
        /// CommandManager.InvalidateRequerySuggested.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            // A command that is not available does nothing, even when it is invoked directly.
            if (!CanExecute(parameter))
            {
                return;
            }

            execute();
        }
    }
}
