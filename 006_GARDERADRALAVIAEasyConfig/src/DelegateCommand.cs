/*
 * Wraps an action and an optional predicate as a WPF ICommand: Execute passes its parameter to the
 * action, and CanExecute returns the predicate's answer, or true when no predicate was given.
 */
using System;
using System.Windows.Input;
using System.Globalization;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is rejected here so that Execute can call it without a check; only the
            // predicate may be null.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers go straight to CommandManager.RequerySuggested, so CanExecute is asked again
        /// whenever WPF suggests a requery; the class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
            CultureInfo uiCultureInfo = Thread.CurrentThread.CurrentUICulture;

            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = uiCultureInfo;

            _execute(parameter);
        }
    }
}
