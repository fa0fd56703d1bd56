using System.Collections.Generic;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Returns a new dictionary with the builder's properties added to the given data.
    /// </summary>
    public interface IEventBuilder
    {
        IReadOnlyDictionary<string, object> UpdateProperties(IReadOnlyDictionary<string, object> data);
    }
}
