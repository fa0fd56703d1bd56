using System;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Dialogs
{
    /// <summary>
    /// A view model shown as a dialog; Close ends it with its result.
    /// </summary>
    public interface IDialogViewModel : IViewModel
    {
        /// <summary>
        /// Carries true when the dialog completed and false when it was cancelled.
        /// </summary>
        event EventHandler<ValueEventArgs<bool>> Closed;

        void Close(bool result);
    }
}
