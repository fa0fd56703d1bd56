/*
 * Defines the menu button that opens the antivirus settings workflow. It passes its icon keys and
 * its "Antivirus settings" label to the shared menu base class and adds no behaviour of its own.
 * The antivirus menu button creates it and holds it as a sub-button.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Foundation.Composition.Lifetimes;
	using Foundation.Sdk.Presentation.ViewModels.Navigation;
	using Suite.Client.Consent;
	using Suite.Client.Presentation.Workflows;
	using Suite.Client.Av.Presentation.Workflows.Settings;
	using Suite.Client.Presentation.ViewModels.Menu;

	internal sealed class AvSettingsMenuButtonViewModel : MenuWorkflowButtonViewModel<IAvSettingsWorkflow>, IAvSettingsMenuButtonViewModel
	{
		public AvSettingsMenuButtonViewModel(IFactory<IAvSettingsWorkflow> workflowFactory, IWorkflowManager workflowManager, IRegionNavigationNotifications navigationNotifications, IUserConsentHistorian userConsentHistorian)
			: base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "Menu_AvSettings_Icon", "Menu_AvSettings_ActiveIcon", "Antivirus settings")
		{
		}

		/// <summary>
		/// Returns 1, the same as the parent antivirus button and the recover-files sibling.
		/// </summary>
		public override int Order
		{
			get
			{
				return 1;
			}
		}
	}
}
