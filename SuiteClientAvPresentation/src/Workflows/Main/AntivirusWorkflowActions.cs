using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.Workflows.Main
{
    /// <summary>
    /// Contains action names for antivirus presentation workflows.
    /// </summary>
    public static class AntivirusWorkflowActions
    {
        /// <summary>
        /// Represents action for unignore all of the ignored threats action.
        /// </summary>
        public static readonly WorkflowAction UnignoreAll = new("AntivirusSettings:UnignoreAll");

        /// <summary>
        /// Represents open quick scan tab workflow.
        /// </summary>
        public static readonly WorkflowAction OpenQuickScanTab = new("AntivirusDashboard:OpenQuickScanTab");

        /// <summary>
        /// Represents open full scan tab workflow.
        /// </summary>
        public static readonly WorkflowAction OpenFullScanTab = new("AntivirusDashboard:OpenFullScanTab");

        /// <summary>
        /// Represents open schedule scan tab workflow.
        /// </summary>
        public static readonly WorkflowAction OpenScheduleScanTab = new("AntivirusDashboard:OpenScheduleScanTab");

        /// <summary>
        /// Represents subscription expired workflow action.
        /// </summary>
        public static readonly WorkflowAction SubscriptionExpired = new("AvDashboard:OpenSubscriptionExpired");
    }
}
