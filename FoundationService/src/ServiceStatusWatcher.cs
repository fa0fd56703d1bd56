using System;
using System.ServiceProcess;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Interop.Service;

namespace Foundation.Service
{
    /// <summary>
    /// Follows the state and exit code of one Windows service, reading them every second and on
    /// <see cref="Refresh"/>, and tells each change. Both are unknown until the first read.
    /// </summary>
    public sealed class ServiceStatusWatcher : IDisposable
    {
        /// <summary>
        /// The first timer tick comes one period after construction, not at once. Until then State
        /// stays Unknown unless Refresh is called.
        /// </summary>
        private static readonly TimeSpan PollingPeriod = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Guards _state, _win32ExitCode and _disposed. Timer callbacks and Refresh callers can
        /// write them at the same time.
        /// </summary>
        private readonly object _sync = new object();
        private readonly System.Threading.Timer _timer;
        private ServiceState _state = ServiceState.Unknown;
        private int _win32ExitCode;
        private bool _disposed;

        public ServiceStatusWatcher(string name)
        {
            Name = Check.NotEmpty(name, nameof(name));
            // The timer callback runs on a thread-pool thread, so events from polling arrive there
            // and may overlap a manual Refresh.
            _timer = new System.Threading.Timer(_ => Refresh(), null, PollingPeriod, PollingPeriod);
        }

        public event EventHandler<ValueChangedEventArgs<ServiceState>>? StateChange;

        public event EventHandler<ValueChangedEventArgs<int>>? Win32ExitCodeChange;

        public string Name { get; }

        public ServiceState State
        {
            get
            {
                lock (_sync)
                {
                    return _state;
                }
            }
        }

        public int Win32ExitCode
        {
            get
            {
                lock (_sync)
                {
                    return _win32ExitCode;
                }
            }
        }

        /// <summary>
        /// Reads the service now; the change events are raised on this thread.
        /// </summary>
        public void Refresh()
        {
            // The service is read outside the lock, so a slow read does not block the State and
            // Win32ExitCode getters.
            var (state, exitCode) = Query();

            ServiceState oldState;
            int oldExitCode;
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                oldState = _state;
                oldExitCode = _win32ExitCode;
                _state = state;
                _win32ExitCode = exitCode;
            }

            // Events are raised outside the lock, so handlers can read the properties without
            // blocking. The exit-code change is raised before the state change.
            if (oldExitCode != exitCode)
            {
                Win32ExitCodeChange?.Invoke(this, new ValueChangedEventArgs<int>(oldExitCode, exitCode));
            }

            if (oldState != state)
            {
                StateChange?.Invoke(this, new ValueChangedEventArgs<ServiceState>(oldState, state));
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
            }

            // The timer is disposed outside the lock. A callback already running may still query,
            // but it returns at the _disposed check without raising events.
            _timer.Dispose();
        }

        private (ServiceState State, int ExitCode) Query()
        {
            try
            {
                using var controller = new ServiceController(Name);
                // This cast relies on ServiceState using the same numeric values as
                // ServiceControllerStatus.
                var state = (ServiceState)(int)controller.Status;
                // The exit code reads as 0 when the native status query fails.
                var exitCode = ServiceUtility.QueryServiceStatus(controller.ServiceHandle, out var status) ? status.Win32ExitCode : 0;
                return (state, exitCode);
            }
            catch (Exception e) when (e is InvalidOperationException || e is System.ComponentModel.Win32Exception || e is PlatformNotSupportedException || e is NotImplementedException)
            {
                // A missing service, an access failure or an unsupported platform reads as Unknown
                // with exit code 0. If the previous read differed, this raises change events.
                return (ServiceState.Unknown, 0);
            }
        }
    }
}
