using System.Threading;

namespace Calvotor.Scanner.OnDemandScan
{
    /// <summary>
    /// The counts of one on-demand scan, written by the counting thread, the workers and the
    /// scanner's events, and read by the progress timer.
    /// </summary>
    internal sealed class OnDemandScanProgressState
    {
        private long _discovered;
        private long _scanned;
        private long _threats;
        private volatile bool _discoveringCompleted;
        private volatile string _lastScannedFile = string.Empty;
        private volatile string _oneOfScanningFile = string.Empty;

        public long Discovered => Interlocked.Read(ref _discovered);

        public long Scanned => Interlocked.Read(ref _scanned);

        public long Threats => Interlocked.Read(ref _threats);

        /// <summary>
        /// True once every file to scan has been counted.
        /// </summary>
        public bool DiscoveringCompleted => _discoveringCompleted;

        public string LastScannedFile
        {
            get => _lastScannedFile;
            set => _lastScannedFile = value;
        }

        public string OneOfScanningFile
        {
            get => _oneOfScanningFile;
            set => _oneOfScanningFile = value;
        }

        public void IncrementDiscovered() => Interlocked.Increment(ref _discovered);

        public void IncrementScanned() => Interlocked.Increment(ref _scanned);

        public void IncrementThreats() => Interlocked.Increment(ref _threats);

        public void CompleteDiscovering() => _discoveringCompleted = true;

        /// <summary>
        /// Takes the number of files actually queued for scanning as the discovered count, which
        /// the counting thread can only estimate.
        /// </summary>
        public void FinalizeDiscovering(long overallItemsCount)
        {
            Interlocked.Exchange(ref _discovered, overallItemsCount);
            _discoveringCompleted = true;
        }
    }
}
