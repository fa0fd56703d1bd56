using System;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Commands
{
    /// <summary>
    /// A view-model command; views bind it as an ICommand through PresentationCommandConverter.
    /// </summary>
    public interface IPresentationCommand
    {
        event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raised before the command runs, with the command parameter.
        /// </summary>
        event EventHandler<ValueEventArgs<object>> Executing;

        /// <summary>
        /// Raised after the command has run, with the command parameter.
        /// </summary>
        event EventHandler<ValueEventArgs<object>> Executed;

        bool CanExecute(object parameter);

        void Execute(object parameter);
    }
}
