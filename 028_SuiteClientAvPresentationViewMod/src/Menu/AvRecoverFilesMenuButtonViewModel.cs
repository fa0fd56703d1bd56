namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Suite.Client.Av.Presentation.Workflows.RecoverFiles;
	using Suite.Client.Presentation.ViewModels.Menu;

	/// <summary>
	/// Menu button that opens the file recovery workflow, ordered with the other antivirus entries.
	/// </summary>
	internal sealed class AvRecoverFilesMenuButtonViewModel : MenuWorkflowButtonViewModel<IAvRecoverFilesWorkflow>, IAvRecoverFilesMenuButtonViewModel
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
