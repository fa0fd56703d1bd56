/*
 * Adds the settings entry to the menu as a workflow button. It hands its workflow factory, icon
 * keys and localized title to the base class and only overrides Order.
 */
using Suite.Client.Presentation.Workflows.Settings;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.ViewModels.Properties;

namespace Suite.Client.Presentation.ViewModels.Menu
{
	internal sealed class SettingsMenuButtonViewModel : MenuWorkflowButtonViewModel<ISettingsWorkflow>, ISettingsMenuButtonViewModel
	{
		public SettingsMenuButtonViewModel(
		    IFactory<ISettingsWorkflow> workflowFactory,
		    IWorkflowManager workflowManager,
		    IRegionNavigationNotifications navigationNotifications,
		    IUserConsentHistorian userConsentHistorian)
		    : base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "MenuSettingsIcon", "MenuSettingsActiveIcon", Resources.Settings)
		{
		}

		public override int Order
		{
			get
			{
				// int.MaxValue is the largest value Order can hold, so no other button can have a
				// greater Order. In a one- or two-button group, Settings becomes owner only when
				// no member has a lower Order.
				return int.MaxValue;
			}
		}
	}
}
