/*
 * ICommand implementations that forward Execute and CanExecute to delegates supplied at
 * construction. There is a parameterless form and a generic form that casts the command parameter
 * to T. CanExecuteChanged fires only when RaiseCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace Ms3dmm.MetroInstaller
{
    public class RelayCommand : ICommand
    {
        private Action targetExecuteMethod;
        private Func<bool> targetCanExecuteMethod;

        public RelayCommand(Action executeMethod)
        {
            targetExecuteMethod = executeMethod;
        }

        public RelayCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            targetExecuteMethod = executeMethod;
            targetCanExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Initialised with an empty handler so RaiseCanExecuteChanged can invoke the event without
        /// a null check.
        /// </summary>
        public event EventHandler CanExecuteChanged = delegate { };

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uses the can-execute delegate when one is given; otherwise the command is enabled
        /// exactly when an execute delegate exists.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            if (targetCanExecuteMethod != null)
            {
                return targetCanExecuteMethod();
            }
            if (targetExecuteMethod != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing when no execute delegate was supplied.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            if (targetExecuteMethod != null)
            {
                targetExecuteMethod();
            }
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private Action<T> targetExecuteMethod;
        private Func<T, bool> targetCanExecuteMethod;

        public RelayCommand(Action<T> executeMethod)
        {
            targetExecuteMethod = executeMethod;
        }

        public RelayCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            targetExecuteMethod = executeMethod;
            targetCanExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged = delegate { };

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            if (targetCanExecuteMethod != null)
            {
                // The parameter is cast to T without a check, so a parameter of another type
                // throws, and so does null when T is a non-nullable value type.
                return targetCanExecuteMethod((T)parameter);
            }
            if (targetExecuteMethod != null)
            {
                return true;
            }
            return false;
        }
        void ICommand.Execute(object parameter)
        {
            if (targetExecuteMethod != null)
            {
                targetExecuteMethod((T)parameter);
            }
        }
    }
}
