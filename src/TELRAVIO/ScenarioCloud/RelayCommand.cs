/*
 * Wraps delegates as a WPF ICommand, so a menu item can run an action and ask whether it is
 * enabled.
 */
using System;
using System.Windows.Input;
using Localization;

namespace TELRAVIO.ScenarioCloud
{
    /// <summary>
    /// set up the relay command for menu item to make it can interact with main windows 
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action throws at construction, so Execute never has to check for it.
            if (execute == null)
                throw new ArgumentNullException(StringTable.GetText111());
            this._execute = execute;
            this._canExecute = canExecute;
        }


        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // Without a predicate, the command is always enabled.
            return _canExecute == null ? true : _canExecute(parameter);
        }
        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested lets WPF re-query CanExecute on its
            // own; this class never raises the event.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
