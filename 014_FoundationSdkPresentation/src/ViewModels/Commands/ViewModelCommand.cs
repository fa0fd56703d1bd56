/*
 * Command that runs a supplied action with whatever parameter it receives, gated by a settable
 * CanExecute flag that ignores the parameter. CanExecuteChanged is raised only when the flag
 * actually changes. Each execution is bracketed by the Executing and Executed events, which carry
 * the parameter.
 */
using Foundation.Annotations;
using Foundation.Common;
using System;
using SG9KiyIbtdgGDf12qr;
using j3AmrhgkCleVTGdEwA;

namespace Foundation.Sdk.Presentation.ViewModels.Commands
{
    public sealed class ViewModelCommand : IPresentationCommand
    {
        private readonly Action<object> executeAction;
        private bool canExecute;

        public ViewModelCommand(Action<object> executeAction, bool canExecute = true)
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
            Check.NotNull(executeAction, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-528868929 ^ 1391302942 ^ -1298692135));

            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public event EventHandler<ValueEventArgs<Object>> Executing;

        public event EventHandler<ValueEventArgs<Object>> Executed;

        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                // Assigning the current value returns early, so listeners are notified only on a
                // real change.
                if (value == this.canExecute)
                    {
                        return;
                    }

                this.canExecute = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The parameter is ignored; the same flag answers for every parameter.
        /// </summary>
        bool IPresentationCommand.CanExecute(object parameter)
        {
            return canExecute;
        }

        void IPresentationCommand.Execute(object parameter)
        {
            Executing?.Invoke(this, new ValueEventArgs<object>(parameter));
            try
            {
                executeAction(parameter);
            }
            finally
            {
                Executed?.Invoke(this, new ValueEventArgs<object>(parameter));
            }
        }
    }
}
