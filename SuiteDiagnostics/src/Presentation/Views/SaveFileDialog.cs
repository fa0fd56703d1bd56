using System.Collections.Generic;
using Foundation.Sdk.Presentation.Dialogs;

namespace Suite.Diagnostics.Presentation.Views
{
	/// <summary>
	/// Wraps the WPF save dialog; SelectedPath stays empty until the user confirms.
	/// </summary>
	internal sealed class SaveFileDialog : ISaveFileDialog
	{
		private readonly string title;
		private readonly string initialDirectory;
		private readonly string defaultFileName;
		private readonly string defaultExtension;
		private readonly IEnumerable<FileDialogFilter> filters;

		public SaveFileDialog(string title, string initialDirectory, string defaultFileName, string defaultExtension, IEnumerable<FileDialogFilter> filters)
		{
			this.title = title;
			this.initialDirectory = initialDirectory;
			this.defaultFileName = defaultFileName;
			this.defaultExtension = defaultExtension;
			this.filters = filters;
		}

		public string SelectedPath { get; private set; } = string.Empty;

		public bool ShowDialog()
		{
			var dialog = new Microsoft.Win32.SaveFileDialog
			{
				Title = this.title,
				InitialDirectory = this.initialDirectory,
				DefaultExt = this.defaultExtension,
				Filter = FileDialogFilterHelper.BuildFilterString(this.filters),
				FileName = this.defaultFileName,
			};

			// The WPF dialog returns a nullable bool. Null and false both count as a cancel and
			// leave SelectedPath unchanged.
			if (dialog.ShowDialog() != true)
			{
				return false;
			}

			// Only a confirmed dialog sets the path.
			this.SelectedPath = dialog.FileName;
			return true;
		}
	}
}
