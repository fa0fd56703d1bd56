/*
 * Immutable snapshot of one service's status, built from the native ServiceStatusProcess structure
 * that ServiceUtility.QueryServiceStatus fills in. Each raw field is copied once, numeric codes
 * are cast to the managed enums, and read-only properties expose the values.
 */
namespace Calvotor.Sdk.Setup.Actions.Interop
{
    /// <summary>
    /// As a record, two snapshots with identical field values compare equal.
    /// </summary>
    public sealed record ServiceStatus
    {
        private readonly ServiceType            _serviceType;
        private readonly ServiceState           _currentState;
        private readonly ServiceControlsAccepted _controlsAccepted;
        private readonly int                    _win32ExitCode;
        private readonly int                    _serviceSpecificExitCode;
        private readonly int                    _checkPoint;
        private readonly int                    _waitHint;
        private readonly int                    _processId;
        private readonly ServiceFlags           _serviceFlags;

        /// <summary>
        /// The in parameter passes the native struct by reference without copying it. The snapshot
        /// never changes after this constructor.
        /// </summary>
        internal ServiceStatus(in NativeMethods.ServiceStatusProcess raw)
        {
            // These casts keep any raw value, even one that matches no enum member.
            _serviceType = (ServiceType)raw.ServiceType;
            _currentState = (ServiceState)raw.CurrentState;
            _controlsAccepted = (ServiceControlsAccepted)raw.ControlsAccepted;
            _win32ExitCode = raw.Win32ExitCode;
            _serviceSpecificExitCode = raw.ServiceSpecificExitCode;
            _checkPoint = raw.CheckPoint;
            _waitHint = raw.WaitHint;
            _processId = raw.ProcessId;
            _serviceFlags = (ServiceFlags)raw.ServiceFlags;
        }

        public ServiceType ServiceType => _serviceType;

        public ServiceState CurrentState => _currentState;

        public ServiceControlsAccepted ControlsAccepted => _controlsAccepted;

        public int Win32ExitCode => _win32ExitCode;

        public int ServiceSpecificExitCode => _serviceSpecificExitCode;

        public int CheckPoint => _checkPoint;

        public int WaitHint => _waitHint;

        public int ProcessId => _processId;

        public ServiceFlags ServiceFlags => _serviceFlags;
    }
}
