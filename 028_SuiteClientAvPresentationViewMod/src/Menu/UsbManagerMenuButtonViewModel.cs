namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using Suite.Client.Av.Presentation.ViewModels.Usb;
	using Suite.Client.Av.Presentation.Workflows.USB;
	using Suite.Client.Presentation.ViewModels.Menu;

	/// <summary>
	/// Menu button for the USB manager workflow; order 2 groups it with performance after the
	/// antivirus entries.
	/// </summary>
	internal sealed class UsbManagerMenuButtonViewModel : MenuWorkflowButtonViewModel<IUSBManagerWorkflow>, IUsbManagerMenuButtonViewModel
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
