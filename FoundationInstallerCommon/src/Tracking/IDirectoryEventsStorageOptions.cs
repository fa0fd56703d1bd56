namespace Foundation.Installer.Common.Tracking
{
    public interface IDirectoryEventsStorageOptions
    {
        /// <summary>
        /// The folder holding one file per event.
        /// </summary>
        string EventsPath { get; }

        /// <summary>
        /// Whether the folder is watched and new event files raise EventCreated.
        /// </summary>
        bool RaiseEvents { get; }
    }
}
