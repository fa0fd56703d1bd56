/*
 * A stateless placement source that always reports itself as not standalone.
 */
namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    public sealed class DeriveParentPlacementSource : PlacementSource
    {
        #region Public Properties

        public override bool IsStandalone => false;

        #endregion
    }
}
