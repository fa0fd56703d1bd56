/*
 * Named actions that VpnWorkflow matches to open the session history or locations views.
 */
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Vpn.Presentation.Workflows
{
    public static class VpnWorkflowActions
    {
        public static readonly WorkflowAction Network = new WorkflowAction(nameof(Network));
        public static readonly WorkflowAction Locations = new WorkflowAction(nameof(Locations));
    }
}
