using System;
using System.Collections.Generic;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Reads the events other processes leave in the events folder.
    /// </summary>
    public interface IDirectoryEventsConsumer
    {
        event EventHandler<EventCreatedEventArgs>? EventCreated;

        /// <summary>
        /// Hands every stored event to the consumer and removes it from the folder.
        /// </summary>
        void ConsumeAll(Action<string, IReadOnlyDictionary<string, object>> consumer);
    }
}
