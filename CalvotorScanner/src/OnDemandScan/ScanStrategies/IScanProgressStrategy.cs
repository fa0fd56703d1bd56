/*
 * Declares a strategy that turns scanned and discovered file counts, plus whether discovery
 * finished, into a Percentage.
 */
using Foundation.Common;

namespace Calvotor.Scanner.OnDemandScan.ScanStrategies;

public interface IScanProgressStrategy
{
    void Reset();
    Percentage Process(long filesScanned, long filesDiscovered, bool discoveringCompleted);
}
