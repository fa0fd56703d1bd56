using System.IO;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Default events options.
    /// </summary>
    public sealed class DefaultDirectoryEventsStorageOptions : IDirectoryEventsStorageOptions
    {
        #region Constants

        /// <summary>
        /// Default events folder name.
        /// </summary>
        public const string DefaultEventsFolderName = "rep_events";

        #endregion
        #region Properties

        /// <summary>
        /// Events will be stored in the specific directory.
        /// </summary>
        public string EventsPath { get; }
            = Path.Combine(Path.GetTempPath(), DefaultEventsFolderName);

        /// <summary>
        /// Directory watcher will monitor file change events and rise appropriate events.
        /// </summary>
        public bool RaiseEvents { get; } = true;

        #endregion
    }
}
