/*
 * Gives path-deleting operations one helper, RemovePath. It tries an immediate delete and, only
 * when the remover reports FailedToRemove, queues the path for removal at the next startup and
 * requests a reboot.
 */
using Foundation.Annotations;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeletePathOperationBase : OperationBase
{
    private readonly IPathRemover _pathRemover;
    private readonly IPathRemoveOnStartupScheduler _removeScheduler;
    private readonly IRebootScheduler _rebootScheduler;
    
    public DeletePathOperationBase(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler)
    {
        Check.NotNull(pathRemover, nameof(pathRemover));
        Check.NotNull(removeScheduler, nameof(removeScheduler));
        Check.NotNull(rebootScheduler, nameof(rebootScheduler));

        _pathRemover = pathRemover;
        _removeScheduler = removeScheduler;
        _rebootScheduler = rebootScheduler;
    }
    
    protected void RemovePath(string path)
    {
        // Any other result is treated as finished, with no follow-up.
        if (_pathRemover.RemovePath(path) == PathRemoveResult.FailedToRemove)
        {
            _removeScheduler.ScheduleRemove(path);
            _rebootScheduler.ScheduleReboot();
        }
    }
}
