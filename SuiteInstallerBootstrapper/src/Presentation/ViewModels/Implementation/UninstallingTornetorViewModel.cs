/*
 * Exposes a fixed title, read once from the UninstallingPreviousVersionMessage resource at
 * construction, for a screen that has no commands.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Installer.Bootstrapper.Properties.Aura;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

	internal sealed class UninstallingTornetorViewModel : ViewModel, IUninstallingTornetorViewModel
	{
		public UninstallingTornetorViewModel()
		{
			Title = Resources.UninstallingPreviousVersionMessage;
		}

		public string Title { get; }
	}
