namespace Suite.Installer.Cleanup.FileSystem
{
    /// <summary>
    /// NotFound means neither a file nor a folder existed at the path.
    /// </summary>
    public enum PathRemoveResult
    {
        Removed,
        NotFound,
        FailedToRemove,
    }
}
