/*
 * Defines the menu button that opens the recover-files workflow. All behaviour comes from the
 * shared menu base class, which receives this button's icon keys and its "Recover files" label.
 * The antivirus menu button creates it through a factory and lists it as one of its sub-buttons.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Foundation.Composition.Lifetimes;
	using Foundation.Sdk.Presentation.ViewModels.Navigation;
	using Suite.Client.Consent;
	using Suite.Client.Presentation.Workflows;
	using Suite.Client.Av.Presentation.Workflows.RecoverFiles;
	using Suite.Client.Presentation.ViewModels.Menu;

	internal sealed class AvRecoverFilesMenuButtonViewModel : MenuWorkflowButtonViewModel<IAvRecoverFilesWorkflow>, IAvRecoverFilesMenuButtonViewModel
	{
		public AvRecoverFilesMenuButtonViewModel(IFactory<IAvRecoverFilesWorkflow> workflowFactory, IWorkflowManager workflowManager, IRegionNavigationNotifications navigationNotifications, IUserConsentHistorian userConsentHistorian)
			: base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "Menu_RecoverFiles_Icon", "Menu_RecoverFiles_ActiveIcon", "Recover files")
		{
		}

		/// <summary>
		/// Returns 1, matching the parent antivirus button and the settings sibling. It sorts ahead
		/// of the buttons that return 2.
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
