/*
 * Wraps a delegate pair as a WPF ICommand: Execute runs the stored action, CanExecute asks the
 * optional predicate, and change notices go through CommandManager so bound controls re-query by
 * themselves.
 */
using System;
using System.Windows.Input;

namespace CommandSample
{
    /// <summary>
    /// Команда с действием и условием выполнения; без условия выполняется всегда.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are passed to CommandManager.RequerySuggested, so nothing here raises the
        /// event; WPF fires it when it re-evaluates commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate accepts every parameter, which is what DelegateCommand's
            // one-argument constructor relies on.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// Команда, которую узел дерева получает от сеанса (чтение, запись, печать).
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action<object> execute) : base(execute, null) { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute) { }
    }
}
