/*
 * ICommand over delegates. CanExecuteChanged rides on CommandManager.RequerySuggested, so WPF asks
 * CanExecute again after input and focus changes, and buttons follow states such as IsConnected.
 */
using System;
using System.Windows.Input;

namespace Brirorex.Helpers
{
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(parameter => execute(), parameter => canExecute())
        {
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // WPF may ask about a placeholder item, such as a removed row's {DisconnectedItem}.
            if (parameter != null && !(parameter is T))
                return false;
            return canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}
