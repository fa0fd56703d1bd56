namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    public interface IWorkflowPauseToken
    {
        /// <summary>
        /// Takes the region again and shows the page the workflow was paused on.
        /// </summary>
        void Resume();
    }
}
