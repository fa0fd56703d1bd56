/*
 * A placement source that wraps a required ViewTrackingDefinition; whether it is standalone is
 * chosen by the caller and fixed at construction.
 */
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    public sealed class ExplicitPlacementSource : PlacementSource
    {
        #region Fields

        private readonly ViewTrackingDefinition _definition;
        private readonly bool _isStandalone;

        #endregion

        #region Constructors

        /// <summary>
        /// isStandalone defaults to true, unlike the derive-parent and derive-from-region sources,
        /// which always report false.
        /// </summary>
        public ExplicitPlacementSource(ViewTrackingDefinition definition, bool isStandalone = true)
        {
            Check.NotNull(definition, nameof(definition));

            _definition = definition;
            _isStandalone = isStandalone;
        }

        #endregion

        #region Public Properties

        public ViewTrackingDefinition Definition => _definition;

        public override bool IsStandalone => _isStandalone;

        #endregion
    }
}
