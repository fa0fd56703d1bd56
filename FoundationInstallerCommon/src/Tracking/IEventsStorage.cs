using System.Collections.Generic;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Keeps events for a later consumer.
    /// </summary>
    public interface IEventsStorage
    {
        void Push(string eventName, IReadOnlyDictionary<string, object>? payload);
    }
}
