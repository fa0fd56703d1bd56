/*
 * Defines the menu button that opens the performance workflow. It passes its icon keys and its
 * "Performance" label to the shared menu base class. Unlike the other buttons here, it is public
 * and not sealed, so other code may derive from it.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Foundation.Composition.Lifetimes;
	using Foundation.Sdk.Presentation.ViewModels.Navigation;
	using Suite.Client.Consent;
	using Suite.Client.Presentation.Workflows;
	using Suite.Client.Av.Presentation.Workflows.Performance;
	using Suite.Client.Presentation.ViewModels.Menu;

	public class PerformanceMenuButtonViewModel : MenuWorkflowButtonViewModel<IPerformanceWorkflow>, IPerformanceMenuButtonViewModel
	{
		public PerformanceMenuButtonViewModel(IFactory<IPerformanceWorkflow> workflowFactory, IWorkflowManager workflowManager, IRegionNavigationNotifications navigationNotifications, IUserConsentHistorian userConsentHistorian)
			: base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "Menu_Performance_Icon", "Menu_Performance_ActiveIcon", "Performance")
		{
		}

		/// <summary>
		/// Returns 2, shared with the USB button, so both sort after the antivirus entries that
		/// return 1.
		/// </summary>
		public override int Order
		{
			get
			{
				return 2;
			}
		}
	}
}
