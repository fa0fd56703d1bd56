/*
 * Shows a dialog for a class view model that implements IDialogViewModel, with an optional
 * cancellation token.
 */
using System.Threading;

namespace Foundation.Sdk.Presentation.ViewModels.Dialogs
{
	public interface IDialogService
	{
		bool ShowDialog<T>(T viewModel, CancellationToken cancellationToken = default(CancellationToken)) where T : class, IDialogViewModel;
	}
}
