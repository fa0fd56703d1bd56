namespace Foundation.Installer.Common.Logging
{
    /// <summary>
    /// The installer's plain-text log: a message as given, or a composite format with its
    /// arguments.
    /// </summary>
    public interface ILogger
    {
        void Log(string message);

        void Log(string format, params object?[] args);
    }
}
