/*
 * Lets a user pick one folder through the IOpenFileDialog interface, so callers can handle it like
 * file selection. ShowDialog uses the application's main window as the owner of the shell folder
 * browser. On success it puts the single chosen path into SelectedPaths, which starts empty.
 */
using System.Collections.Generic;
using System.Windows;
using Foundation.Common.Shell;
using Foundation.Sdk.Presentation.Dialogs;

namespace Suite.Client.Presentation.Views.Dialogs;

internal sealed class OpenFileFolderDialog : IOpenFileDialog
{
    private readonly string _title;
    private IReadOnlyCollection<string> _selectedPaths;

    public OpenFileFolderDialog (
        string title
    )
    {
        _title = title;
        SelectedPaths = [];
    }

    public IReadOnlyCollection<string> SelectedPaths
    {
        get => _selectedPaths;
        private set => _selectedPaths = value;
    }

    public bool ShowDialog ()
    {
        var owner = new System.Windows.Interop.WindowInteropHelper (Application.Current.MainWindow);

        if (Foundation.Common.Shell.Dialogs.BrowseForFolder (owner.Handle, _title, out var selectedDirectory))
        {
            SelectedPaths = [selectedDirectory];
            return true;
        }

        return false;
    }
}
