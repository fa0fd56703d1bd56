namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Suite.Client.Av.Presentation.Workflows.Performance;
	using Suite.Client.Presentation.ViewModels.Menu;

	/// <summary>
	/// Menu button for the performance workflow; order 2 places it after order 1 entries.
	/// </summary>
	public class PerformanceMenuButtonViewModel : MenuWorkflowButtonViewModel<IPerformanceWorkflow>, IPerformanceMenuButtonViewModel
	{
		public override int Order
		{
			get
			{
				return 2;
			}
		}
	}
}
