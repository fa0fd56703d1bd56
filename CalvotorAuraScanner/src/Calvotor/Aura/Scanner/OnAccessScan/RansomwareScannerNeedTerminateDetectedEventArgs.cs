/*
 * Immutable event data holding a threat id with a process name and id. The id is an int, unlike
 * the uint in RansomwareScanItem, which matches the int parameter of TerminateProcess.
 */
using System;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class RansomwareScannerNeedTerminateDetectedEventArgs : EventArgs
    {
        private readonly Guid _threatId;
        private readonly string _processName;
        private readonly int _processId;

        public RansomwareScannerNeedTerminateDetectedEventArgs(Guid threatId, string processName, int processId)
        {
            _threatId = threatId;
            _processName = processName;
            _processId = processId;
        }

        public Guid ThreatId => _threatId;
        public string ProcessName => _processName;
        public int ProcessId => _processId;
    }
}
