using JetBrains.Annotations;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper;

using Aura = Suite.Installer.Bootstrapper.Properties.Aura;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;


namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation
{
    /// <summary>
    /// Represents the view model leveraged by a view that will render the processing state of the application
    /// for installations and modifications that requires a boundary window.
    /// </summary>
    [UsedImplicitly]
    internal sealed class ProcessingPresentViewModel : ProcessingViewModel,IProcessingPresentViewModel
    {
        #region ProcessingPresentViewModel members

        public ProcessingPresentViewModel(
            [NotNull] IInstallationProgress installationProgress,
            [NotNull] IPlanInfo planInfo)
            : base(installationProgress,planInfo)
        {
            // Only uninstall gets its own title; every other action uses the modify title.
            Title = planInfo.Action == PlanAction.Uninstall
                ? Aura.Resources.ProgressUninstallPage_Title
                : Aura.Resources.ProgressModifyPage_Title;
        }

        #endregion

        #region IProcessingPresentViewModel implementation

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        /// <remarks>The title is formatted and completed before being exposed, so no additional formatting needs to take place.</remarks>
        public string Title { get; }

        #endregion
    }
}
