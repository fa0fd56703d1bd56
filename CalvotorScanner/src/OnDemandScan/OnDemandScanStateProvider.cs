using System;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Common;

namespace Calvotor.Scanner.OnDemandScan
{
    /// <summary>
    /// Holds the on-demand scan state the scan sets and tells each change.
    /// </summary>
    internal sealed class OnDemandScanStateProvider : IOnDemandScanStateProvider, IOnDemandScanStateControls
    {
        private readonly object _lock = new object();
        private AvOnDemandScanState _state = AvOnDemandScanState.NotRunning;

        public event EventHandler<ValueEventArgs<AvOnDemandScanState>> StateChanged;

        /// <summary>
        /// Read without the lock; a reader sees either the old value or the new one.
        /// </summary>
        public AvOnDemandScanState State => _state;

        public void SetState(AvOnDemandScanState state)
        {
            lock (_lock)
            {
                // Setting the current state again raises no event.
                if (_state == state)
                {
                    return;
                }

                _state = state;
            }

            // Raised outside the lock so handlers can call SetState or read State without
            // blocking. Two changes close together may reach handlers in either order.
            StateChanged.SafeEmit(this, state);
        }
    }
}
