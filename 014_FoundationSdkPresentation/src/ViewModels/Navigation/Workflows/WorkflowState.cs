namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    public enum WorkflowState
    {
        /// <summary>
        /// Not run yet.
        /// </summary>
        NotStarted,
        Running,
        /// <summary>
        /// The name some callers use for Running.
        /// </summary>
        Started = Running,
        Paused,
        Exited
    }
}
