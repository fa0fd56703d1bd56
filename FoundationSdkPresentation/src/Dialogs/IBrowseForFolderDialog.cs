/*
 * A dialog contract that adds, on top of IDialog, the single folder path the user selected.
 */
namespace Foundation.Sdk.Presentation.Dialogs
{
	public interface IBrowseForFolderDialog : IDialog
	{
		string SelectedPath { get; }
	}
}
