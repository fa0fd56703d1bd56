/*
 * Shows ordinary and critical dialogs from the same CustomDialogParameters, and each call returns
 * a bool outcome.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System.Threading;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
    public interface ICustomDialogPresenter
    {
        /// <summary>
        /// When the token is omitted it is default(CancellationToken), which can never be
        /// cancelled.
        /// </summary>
        bool ShowDialog(CustomDialogParameters parameters, CancellationToken cancellationToken = default);

        bool ShowCriticalDialog(CustomDialogParameters parameters, CancellationToken cancellationToken = default);
    }
}
