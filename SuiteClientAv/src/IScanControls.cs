/*
 * Starts, pauses, resumes and stops on-demand scans asynchronously; every call takes a Reason, and
 * starting also takes the scan type and paths.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Common;
using Suite.Common.Av;
using Reason = Foundation.Common.Reason;

namespace Suite.Client.Av
{
    public interface IScanControls
    {
        Task StartScanAsync(OnDemandScanType scanType, IReadOnlyCollection<string> paths,  Reason reason);

        Task ResumeScanAsync(Reason reason);

        Task PauseScanAsync(Reason reason);

        Task StopScanAsync(Reason reason);
    }
}
