namespace Foundation.Update
{
    /// <summary>
    /// Prepares the small program that tells the user about an update while the application is
    /// being replaced.
    /// </summary>
    public interface IUpdateNotificator
    {
        /// <summary>
        /// Copies the program where the update does not touch it; its path, or null when that failed.
        /// </summary>
        string? CreateNotifier();

        /// <summary>
        /// Stops the program and removes its copy.
        /// </summary>
        void CleanNotifier();
    }
}
