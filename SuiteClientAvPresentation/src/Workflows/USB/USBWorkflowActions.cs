using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.USB
{
    /// <summary>
    /// Set of actions used in <see cref="USBManagerWorkflow"/>.
    /// </summary>
    public static class USBWorkflowActions
    {
        /// <summary>
        /// Open the feature page.
        /// </summary>
        public static readonly WorkflowAction OpenFeaturePage
            = new WorkflowAction(nameof(OpenFeaturePage));

        /// <summary>
        /// Open whitelist page.
        /// </summary>
        public static readonly WorkflowAction OpenWhiteListPage
            = new WorkflowAction(nameof(OpenWhiteListPage));

        /// <summary>
        /// Open whitelist addition page.
        /// </summary>
        public static readonly WorkflowAction OpenAddWhiteListPage
            = new WorkflowAction(nameof(OpenAddWhiteListPage));

        /// <summary>
        /// Open the USB Scan Manager page.
        /// </summary>
        public static readonly WorkflowAction OpenUSBScanManagerPage
            = new WorkflowAction(nameof(OpenUSBScanManagerPage));
    }
}
