namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Suite.Client.Av.Presentation.Workflows.Settings;
	using Suite.Client.Presentation.ViewModels.Menu;

	/// <summary>
	/// Menu button that opens the antivirus settings workflow, sharing order 1.
	/// </summary>
	internal sealed class AvSettingsMenuButtonViewModel : MenuWorkflowButtonViewModel<IAvSettingsWorkflow>, IAvSettingsMenuButtonViewModel
	{
		public override int Order
		{
			get
			{
				return 1;
			}
		}
	}
}
