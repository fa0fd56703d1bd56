using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Writes events to the installer log.
    /// </summary>
    public interface ILoggingEventTracker : IEventTracker
    {
    }
}
