/*
 * Declares an internal disposable archive that exposes its backing file and adds files
 * asynchronously under an optional archive folder.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;

namespace Foundation.Diagnostics;

internal interface IFileArchive : IDisposable
{
    IFileInfo File { get; }

    ValueTask AddFileAsync(IFileInfo fileInfo, string archiveFolder = "");
}
