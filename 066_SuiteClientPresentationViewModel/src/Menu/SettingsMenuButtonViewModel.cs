using Suite.Client.Presentation.Settings;
using Suite.Client.Presentation.ViewModels.Navigation;
using Suite.Client.Presentation.Workflows.Settings;

namespace Suite.Client.Presentation.ViewModels.Menu
{
	internal sealed class SettingsMenuButtonViewModel : MenuWorkflowButtonViewModel<ISettingsWorkflow>, ISettingsMenuButtonViewModel
	{
		public override int Order
		{
			get
			{
				// The maximum int keeps settings after every other button, unless another also
				// uses this value.
				return int.MaxValue;
			}
		}
	}
}
