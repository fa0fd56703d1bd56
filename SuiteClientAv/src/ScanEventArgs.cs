using System;
using Foundation.Common;
using Suite.Common.Av;

namespace Suite.Client.Av
{
    /// <summary>
    /// Tells which kind of scan changed state and why it was started, paused, resumed or stopped.
    /// </summary>
    public class ScanEventArgs : EventArgs
    {
        public ScanEventArgs(ScanType scanType, Reason reason)
        {
            ScanType = scanType;
            Reason = reason;
        }

        public ScanType ScanType { get; }

        public Reason Reason { get; }
    }
}
