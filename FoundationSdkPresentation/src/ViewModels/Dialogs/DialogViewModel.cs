using System;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Dialogs
{
    /// <summary>
    /// Represents a view model for a dialog.
    /// </summary>
    public abstract class DialogViewModel : ViewModel, IDialogViewModel
    {
        #region Closed
        /// <summary>
        /// Occurs when the dialog is closed.
        /// </summary>
        public event EventHandler<ValueEventArgs<bool>> Closed;
        #endregion

        #region IDialogViewModel Members

        /// <summary>
        /// Closes the dialog
        /// </summary>
        /// <param name="result"><strong>true</strong> if dialog was successfully
        /// completed, <strong>false</strong> if the dialog was cancelled.</param>
        public void Close(bool result)
        {
            // dialog was closed, notify listeners
            Closed?.Invoke(this, new ValueEventArgs<bool>(result));
        }

        #endregion
    }
}
