/*
 * Defines the menu button that opens the USB manager workflow. It hands its icon keys and its "USB
 * devices" label to the shared menu base class. It adds only an ordering value, so launching and
 * navigation are left entirely to that base class.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Foundation.Composition.Lifetimes;
	using Foundation.Sdk.Presentation.ViewModels.Navigation;
	using Suite.Client.Consent;
	using Suite.Client.Presentation.Workflows;
	using Suite.Client.Av.Presentation.ViewModels.Usb;
	using Suite.Client.Av.Presentation.Workflows.USB;
	using Suite.Client.Presentation.ViewModels.Menu;

	internal sealed class UsbManagerMenuButtonViewModel : MenuWorkflowButtonViewModel<IUSBManagerWorkflow>, IUsbManagerMenuButtonViewModel
	{
		public UsbManagerMenuButtonViewModel(IFactory<IUSBManagerWorkflow> workflowFactory, IWorkflowManager workflowManager, IRegionNavigationNotifications navigationNotifications, IUserConsentHistorian userConsentHistorian)
			: base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "Menu_UsbManager_Icon", "Menu_UsbManager_ActiveIcon", "USB devices")
		{
		}

		/// <summary>
		/// Returns 2, the same as the performance button, which places it after the antivirus
		/// entries that use 1.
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
