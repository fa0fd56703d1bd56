namespace Suite.Installer.Cleanup.FileSystem
{
    /// <summary>
    /// Deletes a file, or a folder with everything in it.
    /// </summary>
    public interface IPathRemover
    {
        PathRemoveResult RemovePath(string path);
    }
}
