/*
 * Creates the system file and folder dialogs by passing each method's arguments straight to the
 * matching dialog constructor. Every call returns a new dialog object, so one factory can serve
 * many callers without sharing selection state between them.
 */
using System.Collections.Generic;
using Foundation.Sdk.Presentation.Dialogs;

namespace Suite.Client.Presentation.Views.Dialogs;

internal sealed class SystemDialogFactory : ISystemDialogFactory
{
    public IBrowseForFolderDialog CreateBrowseForFolder (
        string title,
        string initialDirectory,
        bool canCreateNewFolder
    )
    {
        return new BrowseForFolderDialog (title, initialDirectory, canCreateNewFolder);
    }

    public IOpenFileDialog CreateOpenFile (
        string title,
        string initialDirectory,
        string defaultFileName,
        string defaultExtension,
        IEnumerable<FileDialogFilter> filters,
        bool canMultiSelect
    )
    {
        return new OpenFileDialog (title, initialDirectory, defaultFileName, defaultExtension, filters, canMultiSelect);
    }

    /// <summary>
    /// Returns a folder picker typed as IOpenFileDialog, so the chosen folder comes back through
    /// SelectedPaths as a single entry.
    /// </summary>
    public IOpenFileDialog CreateSystemOpenFileFolderDialog (
        string title
    )
    {
        return new OpenFileFolderDialog (title);
    }

    public ISaveFileDialog CreateSaveFile (
        string title,
        string initialDirectory,
        string defaultFileName,
        string defaultExtension,
        IEnumerable<FileDialogFilter> filters
    )
    {
        return new SaveFileDialog (title, initialDirectory, defaultFileName, defaultExtension, filters);
    }
}
