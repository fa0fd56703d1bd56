/*
 * Sends each installer action as an installer_event through the event tracker, with the action
 * name merged into a copy of the payload.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Foundation.Annotations;
using Foundation.Tracking;

namespace Foundation.Installer.Bootstrapper.Tracking
{
    internal sealed class InstallerActionTracker: IInstallerActionTracker
    {
        private readonly IEventTracker _eventTracker;

        public InstallerActionTracker(IEventTracker eventTracker)
        {
            Check.NotNull(eventTracker, nameof(eventTracker));

            _eventTracker = eventTracker;
        }

        public void TrackAction(string action, IReadOnlyDictionary<string, object> payload)
        {
            Check.NotEmpty(action, nameof(action));
            Check.NotNull(payload, nameof(payload));

            // Copying into a new dictionary leaves the caller's payload unchanged. The action key
            // overwrites any action entry the payload already had.
            var dictionary = payload.ToDictionary(pair => pair.Key, pair => pair.Value);
            dictionary["action"] = action;

            var data = new ReadOnlyDictionary<string, object>(dictionary);
            _eventTracker.Track(new EventMetadata("installer_event"), data);
        }
    }
}
