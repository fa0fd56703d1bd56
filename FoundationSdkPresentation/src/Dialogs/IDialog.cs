/*
 * The base contract for dialogs: ShowDialog displays the dialog and reports its outcome as a bool.
 */
namespace Foundation.Sdk.Presentation.Dialogs
{
	public interface IDialog
	{
		bool ShowDialog();
	}
}
