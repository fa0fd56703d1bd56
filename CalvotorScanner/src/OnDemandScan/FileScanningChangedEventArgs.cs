using System;
using Foundation.Annotations;

namespace Calvotor.Scanner.OnDemandScan;

/// <summary>
/// Event args carrying file scanning changed status.
/// </summary>
public sealed class FileScanningChangedEventArgs
    : EventArgs
{
    /// <summary>
    /// Create event args.
    /// </summary>
    public FileScanningChangedEventArgs([CanBeNull] string file)
    {
        // Null is accepted, as the annotation states, so handlers must check File before using it.
        File = file;
    }

    /// <summary>
    /// Gets the file value.
    /// </summary>
    [CanBeNull]
    public string File { get; }
}
