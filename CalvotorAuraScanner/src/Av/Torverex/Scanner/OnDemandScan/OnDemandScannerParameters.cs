/*
 * Supplies the on-demand scanner's worker thread count. A positive integer quirk override wins;
 * otherwise the count follows the processor's cores.
 */
using Foundation.Common.Processor;

namespace Calvotor.Aura.Scanner.OnDemandScan
{
    internal sealed class OnDemandScannerParameters : IOnDemandScannerParameters
    {
        public int WorkerThreads
        {
            get
            {
                var workerThreadsQuirk = Foundation.Common.Debugging.Quirks.Instance[
                        "/av/scanning/ondemand/core"]["WorkerThreads"].Get<int>("HX0r7HhDrMyxOnCkhNrfQ")
                    .Value;

                // Zero or negative means no override: with the value 0 on a hybrid CPU with 8
                // P-cores, this falls through and returns 8.
                if (workerThreadsQuirk > 0)
                {
                    return workerThreadsQuirk;
                }

                return ProcessorInfo.IsHybrid ? ProcessorInfo.PCoresCount : ProcessorInfo.CoresCount;
            }
        }
    }
}
