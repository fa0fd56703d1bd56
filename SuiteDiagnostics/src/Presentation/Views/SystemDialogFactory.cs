using System.Collections.Generic;
using Foundation.Sdk.Presentation.Dialogs;

namespace Suite.Diagnostics.Presentation.Views
{
	/// <summary>
	/// Creates a new dialog object on every call, so no selection carries over between uses.
	/// </summary>
	internal sealed class SystemDialogFactory : ISystemDialogFactory
	{
		public ISaveFileDialog CreateSaveFile(
			string title,
			string initialDirectory,
			string defaultFileName,
			string defaultExtension,
			IEnumerable<FileDialogFilter> filters)
		{
			return new SaveFileDialog(title, initialDirectory, defaultFileName, defaultExtension, filters);
		}
	}
}
