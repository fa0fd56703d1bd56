/*
 * A save-file dialog contract that exposes the single destination path the user chose.
 */
namespace Foundation.Sdk.Presentation.Dialogs
{
	public interface ISaveFileDialog : IDialog
	{
		string SelectedPath { get; }
	}
}
