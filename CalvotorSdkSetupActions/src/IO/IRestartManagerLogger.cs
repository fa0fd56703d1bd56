namespace Calvotor.Sdk.Setup.Actions.IO
{
    /// <summary>
    /// Writes to the setup log which processes hold a file or folder open.
    /// </summary>
    public interface IRestartManagerLogger
    {
        void LogWhoIsLockingFile(string file);

        void LogWhoIsLockingFolder(string folder);
    }
}
