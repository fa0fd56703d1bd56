/*
 * Reports progress as the share of discovered files already scanned, keeping no state, which is
 * why Reset does nothing.
 */
using Foundation.Common;

namespace Calvotor.Scanner.OnDemandScan.ScanStrategies
{
    internal sealed class SimpleScanProgressStrategy : IScanProgressStrategy
    {
        public void Reset()
        {
            // Do nothing.
        }

        public Percentage Process(long filesScanned, long filesDiscovered, bool discoveringCompleted)
        {
            if (filesDiscovered == 0)
            {
                return Percentage.FromPercents(0);
            }

            // Scanned counts above discovered are clamped to 100%.
            if (filesDiscovered < filesScanned)
            {
                return Percentage.FromPercents(100);
            }

            // Example: 25 scanned of 100 discovered gives 25%.
            return Percentage.FromNormalized((double) filesScanned / filesDiscovered);
        }
    }
}
