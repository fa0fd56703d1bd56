using JetBrains.Annotations;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

using Aura = Suite.Installer.Bootstrapper.Properties.Aura;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;


namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation
{
    /// <summary>
    /// Represents the view model leveraged by a view that will render the processing state of the application
    /// for installations and modifications that does not requires a boundary window.
    /// </summary>
    [UsedImplicitly]
    internal sealed class ProcessingNotPresentViewModel : ProcessingViewModel, IProcessingNotPresentViewModel
    {
        #region ProcessingNotPresentViewModel members

        /// <summary>
        /// Adds nothing to the base; it exists as a separate type behind its own interface.
        /// </summary>
        public ProcessingNotPresentViewModel(
            [NotNull] IInstallationProgress installationProgress,
            [NotNull] IPlanInfo planInfo)
            : base(installationProgress,planInfo)
        { }

        #endregion
    }
}
