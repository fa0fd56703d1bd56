using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    /// <summary>
    /// A definition used to track view features after the view has been bound.
    /// </summary>
    public sealed class ViewTrackingDefinition
    {
        private readonly Func<IViewModel, TrackingKey> placementFunc;
        private readonly Func<IViewModel, object?> notesFunc;

        /// <summary>
        /// Only the placement function is required. The notes function is not checked and may be
        /// null, so callers of NotesFunc must handle a null delegate as well as null notes.
        /// </summary>
        internal ViewTrackingDefinition(Func<IViewModel, TrackingKey> placementFunc, Func<IViewModel, object?> notesFunc)
        {
            Check.NotNull(placementFunc, nameof(placementFunc));
            this.placementFunc = placementFunc;
            this.notesFunc = notesFunc;
        }

        /// <summary>
        /// A function to get the view placement from a view-model.
        /// </summary>
        public Func<IViewModel, TrackingKey> PlacementFunc => placementFunc;

        /// <summary>
        /// A function to get the notes from a view-model.
        /// </summary>
        public Func<IViewModel, object?> NotesFunc => notesFunc;
    }
}
