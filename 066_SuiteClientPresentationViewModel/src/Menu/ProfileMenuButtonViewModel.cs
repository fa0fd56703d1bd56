using Suite.Client.Presentation.Workflows.Profile;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public class ProfileMenuButtonViewModel : MenuWorkflowButtonViewModel<IProfileWorkflow>, IProfileMenuButtonViewModel
    {
        /// <summary>
        /// Order 5 sorts this button after the privacy button, which has 3.
        /// </summary>
        public override int Order => 5;
    }
}
