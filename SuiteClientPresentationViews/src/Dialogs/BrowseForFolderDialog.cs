/*
 * Wraps the Ookii Vista-style folder picker behind IBrowseForFolderDialog. The constructor stores
 * the settings, and each ShowDialog call builds a fresh picker from them and copies the chosen
 * path into SelectedPath only when the user confirms.
 */
using Foundation.Sdk.Presentation.Dialogs;
using Ookii.Dialogs.Wpf;

namespace Suite.Client.Presentation.Views.Dialogs {

    sealed class BrowseForFolderDialog : IBrowseForFolderDialog {
        private readonly string _title;

        private readonly string _initialDirectory;

        private readonly bool _canCreateNewFolder;

        private string _selectedPath;
        public BrowseForFolderDialog(string title, string initialDirectory, bool canCreateNewFolder) {
            _title = title;
            _initialDirectory = initialDirectory;
            _canCreateNewFolder = canCreateNewFolder;
            // Seeds SelectedPath so that a caller reading it before the dialog or after a cancel
            // gets the initial directory.
            SelectedPath = initialDirectory;
        }
        

        public string SelectedPath { get => _selectedPath; private set => _selectedPath = value; }

        public bool ShowDialog() {
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
            dialog.Description = _title;
            dialog.UseDescriptionForTitle = true;
            // Each call starts from the constructor's directory, not from a path chosen earlier.
            dialog.SelectedPath = _initialDirectory;
            dialog.ShowNewFolderButton = _canCreateNewFolder;
            // ShowDialog returns bool?, so both null and false count as cancel and leave
            // SelectedPath unchanged.
            if (dialog.ShowDialog() == true) {
                SelectedPath = dialog.SelectedPath;
                return true;
            }
            return false;
        }
    }

}
