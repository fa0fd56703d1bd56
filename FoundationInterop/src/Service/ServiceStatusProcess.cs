using System.Runtime.InteropServices;

namespace Foundation.Interop.Service
{
    /// <summary>
    /// The status of a service with its process (SERVICE_STATUS_PROCESS).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ServiceStatusProcess
    {
        private int _serviceType;
        private int _currentState;
        private int _controlsAccepted;
        private int _win32ExitCode;
        private int _serviceSpecificExitCode;
        private int _checkPoint;
        private int _waitHint;
        private int _processId;
        private int _serviceFlags;

        public ServiceState CurrentState => (ServiceState)_currentState;

        public int Win32ExitCode => _win32ExitCode;

        public int ServiceSpecificExitCode => _serviceSpecificExitCode;

        /// <summary>
        /// The process the service runs in; 0 when it is not running.
        /// </summary>
        public int ProcessId => _processId;
    }
}
