/*
 * Declares a factory that builds a save-file dialog from a title, starting folder, default name,
 * extension and filters.
 */
using Foundation.Sdk.Presentation.Dialogs;
using System.Collections.Generic;

namespace Suite.Diagnostics.Presentation;

public interface ISystemDialogFactory
{
    ISaveFileDialog CreateSaveFile(
        string title,
        string initialDirectory,
        string defaultFileName,
        string defaultExtension,
        IEnumerable<FileDialogFilter> filters);
}
