/*
 * Immutable event data pairing a threat id with a RansomwareScanResult, stored as passed with no
 * null checks.
 */
using System;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class RansomwareScannerNeedQuarantineDetectedEventArgs : EventArgs
    {
        private readonly Guid _threatId;
        private readonly RansomwareScanResult _scanResult;

        public RansomwareScannerNeedQuarantineDetectedEventArgs(Guid threatId, RansomwareScanResult scanResult)
        {
            _threatId = threatId;
            _scanResult = scanResult;
        }

        public Guid ThreatId => _threatId;
        public RansomwareScanResult ScanResult => _scanResult;
    }
}
