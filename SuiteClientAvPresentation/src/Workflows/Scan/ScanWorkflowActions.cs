using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Scan
{
    /// <summary>
    /// Set of actions used in <see cref="ScanWorkflow"/>.
    /// </summary>
    public static class ScanWorkflowActions
    {
        /// <summary>
        /// Start scan.
        /// </summary>
        public static readonly WorkflowAction StartScan = new WorkflowAction(nameof(StartScan));

        /// <summary>
        ///  Resume scan.
        /// </summary>
        public static readonly WorkflowAction ResumeScan = new WorkflowAction(nameof(ResumeScan));

        /// <summary>
        /// Pause scan.
        /// </summary>
        public static readonly WorkflowAction PauseScan = new WorkflowAction(nameof(PauseScan));

        /// <summary>
        /// Stop Scan(cancel).
        /// </summary>
        public static readonly WorkflowAction StopScan = new WorkflowAction(nameof(StopScan));
    }
}
