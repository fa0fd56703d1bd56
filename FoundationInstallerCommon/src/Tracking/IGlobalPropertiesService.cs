using System.Collections.Generic;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Adds the properties every event carries to a payload, and the time stamp to the event data.
    /// </summary>
    public interface IGlobalPropertiesService
    {
        IReadOnlyDictionary<string, object> UpdateProperties(IReadOnlyDictionary<string, object> payload);

        IReadOnlyDictionary<string, object> UpdateTimestamp(IReadOnlyDictionary<string, object> data);
    }
}
