using Suite.Client.Av.Presentation.Workflows.Performance;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The scan report preview view model factory interface.
    /// </summary>
    public interface IScanReportPreviewViewModelFactory
    {
        /// <summary>
        /// Creates <see cref="IScanReportPreviewViewModel"/> object.
        /// </summary>
        /// <param name="performanceWorkflow">The performance workflow.</param>
        /// <returns>The <see cref="ScanReportPreviewViewModel"/> object.</returns>
        IScanReportPreviewViewModel Create(IPerformanceWorkflow performanceWorkflow);
    }
}
