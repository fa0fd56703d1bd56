using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Common.Power
{
    /// <summary>
    /// One source of power mode events relaying those of every registered source.
    /// </summary>
    public sealed class PowerModeEventsAggregator : IPowerModeEvents, IDisposable
    {
        private readonly IPowerModeEvents[] _sources;

        public PowerModeEventsAggregator(IEnumerable<IPowerModeEvents> sources)
        {
            // The sources are copied once, so Dispose unsubscribes from exactly these. Sources
            // added to the sequence later are not followed.
            _sources = Check.NotNull(sources, nameof(sources)).ToArray();
            foreach (var source in _sources)
            {
                source.Suspended += HandleSuspended;
                source.Resumed += HandleResumed;
            }
        }

        public event EventHandler? Suspended;

        public event EventHandler? Resumed;

        /// <summary>
        /// Only unsubscribes; the sources themselves are not disposed.
        /// </summary>
        public void Dispose()
        {
            foreach (var source in _sources)
            {
                source.Suspended -= HandleSuspended;
                source.Resumed -= HandleResumed;
            }
        }

        /// <summary>
        /// The aggregator passes itself as sender, so handlers cannot tell which source fired. The
        /// source's arguments pass through.
        /// </summary>
        private void HandleSuspended(object sender, EventArgs e) => Suspended?.Invoke(this, e);

        private void HandleResumed(object sender, EventArgs e) => Resumed?.Invoke(this, e);
    }
}
