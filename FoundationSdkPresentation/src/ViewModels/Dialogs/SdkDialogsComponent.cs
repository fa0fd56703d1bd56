using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Foundation.Sdk.Presentation.ViewModels.Dialogs
{
    /// <summary>
    /// Provides registrations for dialog framework components
    /// </summary>
    /// <remarks>
    /// Dependencies: singletons of <see cref="IUIThreadScheduler" />;
    /// 
    /// Custom resolutions: <see cref="ICompositionValueProvider" />;
    /// <see cref="IRegionRegistrationEvents" />;
    /// </remarks>
    public sealed class SdkDialogsComponent : ICompositionComponent
    {
        #region Fields

        /// <summary>
        /// Every dialog is shown in this region, and the constructor guarantees it is not null.
        /// </summary>
        private readonly Region mDialogRegion;

        #endregion

        #region ICompositionComponent Members

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // DialogService receives the region through this registered instance, so it has to be
            // registered along with the service.
            registrar.RegisterInstance(new DialogServiceParameters(mDialogRegion));
            // Singleton, so one dialog stack is shared by every caller.
            registrar.RegisterSingleton<IDialogService, DialogService>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a component using the specified dialog region.
        /// </summary>
        /// <param name="dialogRegion">Designates the Region where the popups should be placed before rendering.</param>
        public SdkDialogsComponent(Region dialogRegion)
        {
            Check.NotNull(dialogRegion, nameof(dialogRegion));

            mDialogRegion = dialogRegion;
        }

        #endregion
    }
}
