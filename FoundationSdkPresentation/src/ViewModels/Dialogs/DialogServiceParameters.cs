/*
 * Carries the region where dialogs are presented, checked for null once at construction, into the
 * dialog service's constructor.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Foundation.Sdk.Presentation.ViewModels.Dialogs
{
    internal sealed class DialogServiceParameters
    {
        #region Fields
        private readonly Region mDialogRegion;
        #endregion

        public DialogServiceParameters(Region dialogRegion)
        {
            Check.NotNull(dialogRegion, nameof(dialogRegion));

            mDialogRegion = dialogRegion;
        }

        #region DialogRegion
        /// <summary>
        /// Gets the region where the dialogs will be presented.
        /// </summary>
        public Region DialogRegion
        {
            // Read by DialogService to pick the region it passes to its base presenter.
            get { return mDialogRegion; }
        }
        #endregion
    }
}
