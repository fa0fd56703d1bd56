/*
 * Tracks whether the Windows Security Center service is running by asking WSC for the service
 * provider's health, and asks again on every WSC change notification. The first read of IsRunning
 * registers the notification callback and takes the initial reading under a lock. Later readings
 * come from the callback and raise IsRunningChanged only when the value actually flips. On Windows
 * Server it is unsupported, and that first read throws.
 */
using Calvotor.Sdk.Setup.Actions.Interop;
using Calvotor.Sdk.Setup.Actions.Runtime;
using System;

namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    internal sealed class WscServiceStateProvider : IWscServiceStateProvider, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IOsVersion _osVersion;

        /// <summary>
        /// The delegate is kept in a field so it stays reachable while native code can still call
        /// it.
        /// </summary>
        private ThreadStartRoutine _callback;
        private IDisposable _wscHealthChangedRegistration;
        private bool _isRunning;
        private bool _initialized;

        private readonly object _lock = new ();

        public WscServiceStateProvider(ILogger logger, IOsVersion osVersion)
        {
            _logger = logger;
            _osVersion = osVersion;
        }

        public event EventHandler IsRunningChanged;

        public bool IsRunning
        {
            get
            {
                Initialize();
                return _isRunning;
            }

            private set
            {
                // Equal values raise nothing, so subscribers see only real transitions; starting
                // from false, an initial true reading fires the event once.
                if (_isRunning == value)
                {
                    return;
                }

                _isRunning = value;
                _logger.Log("{0} value has been changed to {1}", nameof(IsRunning), value);
                IsRunningChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsSupported => !_osVersion.IsWindowsServer;

        private void Initialize()
        {
            lock (_lock)
            {
                if (_initialized)
                {
                    return;
                }

                if (!IsSupported)
                {
                    throw new InvalidOperationException("WSC is not supported");
                }

                _callback = HandleWscHealthChanged;
                _wscHealthChangedRegistration = SecurityCenterHelper.RegisterForChanges(_callback);
                // Set before the first read, whose change event may read IsRunning again on this
                // thread.
                _initialized = true;
                UpdateIsRunning();
            }
        }

        public void Dispose()
        {
            // Ends the change registration; a provider that was never read has nothing to dispose.
            _wscHealthChangedRegistration?.Dispose();
        }

        private void UpdateIsRunning()
        {
            bool GetIsRunning()
            {
                try
                {
                    return SecurityCenterHelper.GetSecurityProviderHealth(WscSecurityProvider.Service).WscServiceRunning;
                }
                catch (Exception ex)
                {
                    _logger.Log("{0}.{1}: Failed to determine whether WSC service is running. {2}", nameof(UpdateIsRunning), nameof(GetIsRunning), ex);
                    // Any failure to query health is treated as not running rather than
                    // propagated.
                    return false;
                }
            }

            IsRunning = GetIsRunning();
        }

        private int HandleWscHealthChanged(nint parameter)
        {
            _logger.Log(nameof(HandleWscHealthChanged));
            UpdateIsRunning();
            // Invoked by WSC through the registered callback without taking the lock; it returns
            // zero to the native caller.
            return 0;
        }
    }
}
