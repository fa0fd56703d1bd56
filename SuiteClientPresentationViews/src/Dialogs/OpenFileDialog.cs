/*
 * Wraps the WPF open-file dialog behind IOpenFileDialog. The constructor stores the settings, and
 * each ShowDialog call builds a fresh system dialog from them. After a confirmed choice,
 * SelectedPaths holds every chosen file.
 */
using System.Collections.Generic;
using Foundation.Sdk.Presentation.Dialogs;

namespace Suite.Client.Presentation.Views.Dialogs;

internal sealed class OpenFileDialog : IOpenFileDialog
{
    private readonly string _title;
    private readonly string _initialDirectory;
    private readonly string _defaultFileName;
    private readonly string _defaultExtension;
    private readonly IEnumerable<FileDialogFilter> _filters;
    private readonly bool _canMultiSelect;
    private IReadOnlyCollection<string> _selectedPaths;

    public OpenFileDialog (
        string title,
        string initialDirectory,
        string defaultFileName,
        string defaultExtension,
        IEnumerable<FileDialogFilter> filters,
        bool canMultiSelect
    )
    {
        _title = title;
        _initialDirectory = initialDirectory;
        _defaultFileName = defaultFileName;
        _defaultExtension = defaultExtension;
        _filters = filters;
        _canMultiSelect = canMultiSelect;
        // Readers get an empty collection, not null, before any choice is made.
        SelectedPaths = [];
    }

    public IReadOnlyCollection<string> SelectedPaths
    {
        get => _selectedPaths;
        private set => _selectedPaths = value;
    }

    public bool ShowDialog ()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = _title,
            InitialDirectory = _initialDirectory,
            DefaultExt = _defaultExtension,
            Filter = FileDialogFilterHelper.BuildFilterString (_filters),
            CheckFileExists = false,
            CheckPathExists = true,
            Multiselect = _canMultiSelect,
            FileName = _defaultFileName,
        };

        var result = dialog.ShowDialog ();

        // A null result counts as a cancel, and a cancel leaves SelectedPaths with its earlier
        // value.
        if (result.GetValueOrDefault ())
        {
            SelectedPaths = dialog.FileNames;
            return true;
        }

        return false;
    }
}
