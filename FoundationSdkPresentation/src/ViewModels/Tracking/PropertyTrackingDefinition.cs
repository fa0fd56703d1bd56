/*
 * An immutable pairing of a property name with one function that computes a TrackingKey and
 * another that computes notes, each taking a view model and an object.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    public sealed class PropertyTrackingDefinition
    {
        #region Fields

        private readonly string _propertyName;
        private readonly Func<IViewModel, object, TrackingKey> _actionFunc;
        private readonly Func<IViewModel, object, object> _notesFunc;

        #endregion

        #region Constructors

        /// <summary>
        /// Internal, so only this assembly creates definitions. The name must be non-empty and
        /// actionFunc non-null, but notesFunc is not checked, so NotesFunc may return null and
        /// callers must allow for that.
        /// </summary>
        internal PropertyTrackingDefinition(
            string propertyName,
            Func<IViewModel, object, TrackingKey> actionFunc,
            Func<IViewModel, object, object> notesFunc)
        {
            Check.NotEmpty(propertyName, nameof(propertyName));
            Check.NotNull(actionFunc, nameof(actionFunc));

            _propertyName = propertyName;
            _actionFunc = actionFunc;
            _notesFunc = notesFunc;
        }

        #endregion

        #region Public Properties

        public string PropertyName => _propertyName;

        public Func<IViewModel, object, TrackingKey> ActionFunc => _actionFunc;

        public Func<IViewModel, object, object> NotesFunc => _notesFunc;

        #endregion
    }
}
