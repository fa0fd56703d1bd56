namespace Suite.Client.Vpn.Presentation.Notifications
{
    /// <summary>
    /// Keys under which a VPN notification carries the workflow it opens when activated.
    /// </summary>
    internal static class Launch
    {
        public const string ArgKeyWorkflowId = "WorkflowId";

        public const string HeaderKeyHasWorkflowArgs = "HasWorkflowArgs";
    }
}
