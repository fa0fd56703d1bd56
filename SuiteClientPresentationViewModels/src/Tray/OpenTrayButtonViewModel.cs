/*
 * Adds a tray menu entry whose command shows and activates the main window through the injected
 * window controls; the other properties return fixed values.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.Window;

namespace Suite.Client.Presentation.ViewModels.Tray
{
	internal class OpenTrayButtonViewModel : ViewModel, IOpenTrayButtonViewModel
	{
		private readonly IPresentationCommand _openCommand;

		public OpenTrayButtonViewModel(IMainWindowControls mainWindowControls)
		{
			// Rejecting null here ensures the command built below always has a target.
			Check.NotNull(mainWindowControls, nameof(mainWindowControls));

			_openCommand = new DelegateCommand(mainWindowControls.ShowAndActivate);
		}

		public int Order => int.MaxValue - 1;

		public string IconKey => string.Empty;

		public string Description => "Open Aura";

		public IPresentationCommand Command => _openCommand;
	}
}
