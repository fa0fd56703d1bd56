using System.Linq;
using Foundation.Sdk.Presentation.Threading;
using Suite.Client.Av.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.Workflows.Scan
{
    internal sealed partial class ScanWorkflow
    {
        /// <summary>
        /// Shows the finished scan's result in the scan region: the threats page when the scan
        /// reported threats, the clean page otherwise.
        /// </summary>
        private void HandleScanCompleted(object sender, CompletedScanEventArgs e)
        {
            _threadScheduler.Invoke(() =>
            {
                if (e.Threats.Any())
                {
                    Navigator.Navigate<IScanResultThreatsViewModel>();
                }
                else
                {
                    Navigator.Navigate<IScanResultNoThreatsViewModel>();
                }
            });
        }

        /// <summary>
        /// A cancelled scan has no result to show, so the workflow ends and its host moves on.
        /// </summary>
        private void HandleScanCanceled(object sender, ScanEventArgs e)
        {
            _threadScheduler.Invoke(() => Navigator.ExitWorkflow());
        }
    }
}
