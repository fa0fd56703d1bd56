using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Tracking;

namespace Foundation.Installer.UI.Tracking
{
    /// <summary>
    /// Tracks that the installer was opened, as an installer event with the "open" action.
    /// </summary>
    public sealed class InstallerOpenEventTracker
    {
        private readonly IEventTracker _eventTracker;

        public InstallerOpenEventTracker(IEventTracker eventTracker)
        {
            _eventTracker = Check.NotNull(eventTracker, nameof(eventTracker));
        }

        /// <summary>
        /// Notes, when given, go under "notes".
        /// </summary>
        public void TrackOpenEvent(IDictionary<string, object>? notes)
        {
            var payload = new Dictionary<string, object> { ["action"] = "open" };
            if (notes != null)
            {
                payload[CommonEventPropertyNames.Notes] = notes;
            }

            _eventTracker.Track(new EventMetadata("installer_event"), payload);
        }
    }
}
