/*
 * Shows a custom dialog built from parameters, can be cancelled, and returns a bool result.
 */
using System.Threading;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

public interface ICustomDialogPresenter
{
	bool ShowDialog(CustomDialogParameters parameters, CancellationToken cancellationToken = default(CancellationToken));
}
