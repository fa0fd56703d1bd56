using System;
using Calvotor.Abstractions;
using Foundation.Annotations;

namespace Calvotor.Scanner.OnDemandScan;

/// <summary>
/// Event args carrying file scanning status.
/// </summary>
public sealed class FileScanEventArgs
    : EventArgs
{
    /// <summary>
    /// Create event args.
    /// </summary>
    public FileScanEventArgs(AvFileInfo fileInfo)
    {
        // A null file info is rejected here, so handlers can rely on FileInfo being set.
        FileInfo = Check.NotNull(fileInfo);
    }

    /// <summary>
    /// Gets the file info.
    /// </summary>
    public AvFileInfo FileInfo { get; }
}
