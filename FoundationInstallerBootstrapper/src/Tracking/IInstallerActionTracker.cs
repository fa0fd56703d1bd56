using System.Collections.Generic;

namespace Foundation.Installer.Bootstrapper.Tracking
{
    internal interface IInstallerActionTracker
    {
        /// <summary>
        /// Tracks an installer event for the action, with the payload's properties.
        /// </summary>
        void TrackAction(string action, IReadOnlyDictionary<string, object> payload);
    }
}
