/*
 * Creates folder, open-file and save-file dialogs from a title, a starting folder, default names
 * and extensions, and filters. Callers then call ShowDialog on the result and read its selected
 * path or paths.
 */
using System.Collections.Generic;

namespace Foundation.Sdk.Presentation.Dialogs
{
	public interface ISystemDialogFactory
	{
		IBrowseForFolderDialog CreateBrowseForFolder(string title, string initialDirectory, bool canCreateNewFolder);

		IOpenFileDialog CreateOpenFile(string title, string initialDirectory, string defaultFileName, string defaultExtension, IEnumerable<FileDialogFilter> filters, bool canMultiSelect);

		/// <summary>
		/// Takes only a title, so the implementation chooses every other option.
		/// </summary>
		IOpenFileDialog CreateSystemOpenFileFolderDialog(string title);

		ISaveFileDialog CreateSaveFile(string title, string initialDirectory, string defaultFileName, string defaultExtension, IEnumerable<FileDialogFilter> filters);
	}
}
