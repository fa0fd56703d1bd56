namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal partial class OnAccessScanModerator
    {
        /// <summary>
        /// Where a tracked item is: Deferred waits in the deferred queue, Starting and Scanning are
        /// the immediate and deferred scans running, Finishing holds a result not yet handled,
        /// ResultHandling a result being handled, and Finished an item about to be dropped.
        /// </summary>
        private enum ScanState
        {
            Deferred,
            Starting,
            Scanning,
            Finishing,
            ResultHandling,
            Finished
        }
    }
}
