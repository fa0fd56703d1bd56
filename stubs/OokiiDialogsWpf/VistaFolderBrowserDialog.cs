// Stand-in for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog: lets the user pick a folder, starting
// at SelectedPath, and keeps the chosen one in SelectedPath.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public sealed class VistaFolderBrowserDialog
    {
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// The Windows Forms browser shows the description inside the dialog either way.
        /// </summary>
        public bool UseDescriptionForTitle { get; set; }

        public string SelectedPath { get; set; } = string.Empty;

        public bool ShowNewFolderButton { get; set; } = true;

        /// <summary>
        /// True when the user confirmed a folder, false when the dialog was cancelled.
        /// </summary>
        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.SelectedPath = SelectedPath;
                dialog.ShowNewFolderButton = ShowNewFolderButton;

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
