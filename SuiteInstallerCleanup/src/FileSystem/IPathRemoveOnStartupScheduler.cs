namespace Suite.Installer.Cleanup.FileSystem
{
    /// <summary>
    /// Leaves a path to be deleted when Windows next starts.
    /// </summary>
    public interface IPathRemoveOnStartupScheduler
    {
        void ScheduleRemove(string path);
    }
}
