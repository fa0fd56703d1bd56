namespace Calvotor.Sdk.Setup.Actions.IO
{
    /// <summary>
    /// File and folder changes made by the actions, logged; a busy path can be left for removal
    /// at the next restart.
    /// </summary>
    public interface IFileSystemManager
    {
        void CopyFile(string source, string destination, bool overwrite);

        void MoveFile(string source, string destination, bool overwrite);

        bool DeleteFile(string path, bool scheduleAfterRebootOnError);

        bool DeleteFolder(string path, bool ignoreException);
    }
}
