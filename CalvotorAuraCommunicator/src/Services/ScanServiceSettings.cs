/*
 * Provides the scan service's pause setting, a fixed one-second timeout for each attempt to take
 * the pause lock.
 */
using System;

namespace Calvotor.Aura.Communicator.Services
{
    internal class ScanServiceSettings : IScanServiceSettings
    {
        private readonly TimeSpan _pauseAttemptDuration;

        public TimeSpan PauseAttemptDuration => _pauseAttemptDuration;

        public ScanServiceSettings()
        {
            _pauseAttemptDuration = TimeSpan.FromSeconds(1d);
        }
    }
}
