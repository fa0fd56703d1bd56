/*
 * Base for placement sources; each subclass only has to state whether it is standalone.
 */
namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    // ---------------------------------------- public type declarations

    public abstract class PlacementSource
    {
        #region Public Properties

        public abstract bool IsStandalone { get; }

        #endregion
    }
}
