/*
 * Wraps the WPF save-file dialog behind ISaveFileDialog. The constructor keeps the title, starting
 * folder, default name, extension and filters, and each ShowDialog call builds a new system dialog
 * from them. SelectedPath starts empty and is set only after the user confirms.
 */
using System.Collections.Generic;
using Foundation.Sdk.Presentation.Dialogs;

namespace Suite.Client.Presentation.Views.Dialogs;

internal sealed class SaveFileDialog : ISaveFileDialog
{
    private readonly string _title;
    private readonly string _initialDirectory;
    private readonly string _defaultFileName;
    private readonly string _defaultExtension;
    private readonly IEnumerable<FileDialogFilter> _filters;
    private string _selectedPath = string.Empty;

    public SaveFileDialog (
        string title,
        string initialDirectory,
        string defaultFileName,
        string defaultExtension,
        IEnumerable<FileDialogFilter> filters
    )
    {
        _title = title;
        _initialDirectory = initialDirectory;
        _defaultFileName = defaultFileName;
        _defaultExtension = defaultExtension;
        _filters = filters;
    }

    public string SelectedPath
    {
        get => _selectedPath;
        private set => _selectedPath = value;
    }

    public bool ShowDialog ()
    {
        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Title = _title,
            InitialDirectory = _initialDirectory,
            DefaultExt = _defaultExtension,
            Filter = FileDialogFilterHelper.BuildFilterString (_filters),
            CheckFileExists = false,
            CheckPathExists = true,
            FileName = _defaultFileName,
        };

        var result = dialog.ShowDialog ();

        // A null or false result leaves SelectedPath as it was and returns false.
        if (result.GetValueOrDefault ())
        {
            SelectedPath = dialog.FileName;
            return true;
        }

        return false;
    }
}
