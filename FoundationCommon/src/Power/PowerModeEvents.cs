using System;
using Microsoft.Win32;

namespace Foundation.Common.Power
{
    /// <summary>
    /// The system's power mode notifications (<see cref="SystemEvents.PowerModeChanged"/>).
    /// </summary>
    public sealed class PowerModeEvents : IPowerModeEvents, IDisposable
    {
        public PowerModeEvents()
        {
            // SystemEvents keeps a reference to this handler, so the instance keeps raising events
            // until Dispose removes it.
            SystemEvents.PowerModeChanged += HandlePowerModeChanged;
        }

        public event EventHandler? Suspended;

        public event EventHandler? Resumed;

        public void Dispose()
        {
            SystemEvents.PowerModeChanged -= HandlePowerModeChanged;
        }

        private void HandlePowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Any other mode, such as a status change, is ignored.
            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    // Handlers run on the thread SystemEvents raises from, not the subscriber's.
                    Suspended?.Invoke(this, EventArgs.Empty);
                    break;
                case PowerModes.Resume:
                    Resumed?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }
    }
}
