/*
 * A placement source that is never standalone and carries one navigation Region, which is
 * required, set at construction and never changed.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    public sealed class DeriveCurrentFromRegionPlacementSource : PlacementSource
    {
        #region Fields

        private readonly Region _region;

        #endregion

        #region Constructors

        public DeriveCurrentFromRegionPlacementSource(Region region)
        {
            Check.NotNull(region, nameof(region));

            _region = region;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the region passed to the constructor.
        /// </summary>
        public Region Region => _region;

        public override bool IsStandalone => false;

        #endregion
    }
}
