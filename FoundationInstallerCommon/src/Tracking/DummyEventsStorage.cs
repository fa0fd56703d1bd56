using System.Collections.Generic;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Class with no efficacy that can be used as <see cref="IEventsStorage"/> alternative.
    /// </summary>
    public sealed class DummyEventsStorage : IEventsStorage
    {
        /// <summary>
        /// Pushes new event including its payload.
        /// </summary>
        /// <param name="eventName">The name of the event.</param>
        /// <param name="payload">The payload.</param>
        public void Push(string eventName, IReadOnlyDictionary<string, object?>? payload = null)
        {
            // don't do anything
        }
    }
}
