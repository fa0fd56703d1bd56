/*
 * Declares a factory for diagnostics backups; each backup it returns is IDisposable, so the caller
 * manages its lifetime.
 */
namespace Foundation.Diagnostics.Backup;

public interface IDiagnosticsBackupFactory
{
    IDiagnosticsBackup Create();
}
