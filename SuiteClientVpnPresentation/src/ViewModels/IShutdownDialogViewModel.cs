using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Provides the base contract for the view model that implements a shutdown dialog.
    /// </summary>
    /// <seealso cref="Foundation.Sdk.Presentation.ViewModels.Dialogs.IDialogViewModel" />
    public interface IShutdownDialogViewModel : IDialogViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the <see cref="IAsyncPresentationCommand" /> instance that
        ///     executes the shutdown process.
        /// </summary>
        IAsyncPresentationCommand ShutdownCommand
        {
            // Asynchronous, so the dialog can stay open while the shutdown process runs.
            get;
        }

        /// <summary>
        ///     Gets the <see cref="IPresentationCommand" /> instance that closes the dialog.
        /// </summary>
        IPresentationCommand CancelCommand
        {
            // A plain command, unlike ShutdownCommand, since closing the dialog needs no
            // asynchronous work.
            get;
        }

#endregion
    }
}
