/*
 * Declares a disposable diagnostics backup that exposes its directory through
 * System.IO.Abstractions.
 */
using System;
using System.IO.Abstractions;

namespace Foundation.Diagnostics.Backup;

public interface IDiagnosticsBackup : IDisposable
{
    IDirectoryInfo Directory { get; }
}
