using Foundation.Annotations;
using System;
using System.Reflection;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent
{
    /// <summary>
    /// Tracks assignments to one property; the value-based Action and Notes overloads sit alongside
    /// the inherited view-model-based ones.
    /// </summary>
    public sealed class PropertyTrackingBuilder<TViewModel, TProperty> 
        : ActionTrackingBuilder<TViewModel, PropertyTrackingBuilder<TViewModel, TProperty>>
        where TViewModel : IViewModel
    {
        private readonly PropertyInfo _propertyInfo;

        /// <summary>
        /// When set, these value-based functions take priority over the inherited view-model-based
        /// ones.
        /// </summary>
        private Func<TProperty, TrackingKey> _actionFunc;
        private Func<TProperty, object> _notesFunc;

        internal PropertyTrackingBuilder(PropertyInfo propertyInfo)
        {
            Check.NotNull(propertyInfo, nameof(propertyInfo));

            _propertyInfo = propertyInfo;
        }

        /// <summary>
        /// Defines that an action should be tracked based on a function that takes the value assigned to the property.
        /// </summary>
        /// <param name="actionFunc"></param>
        /// <returns></returns>
        public PropertyTrackingBuilder<TViewModel, TProperty> Action(Func<TProperty, TrackingKey> actionFunc)
        {
            Check.NotNull(actionFunc, nameof(actionFunc));
            _actionFunc = actionFunc;
            return this;
        }

        /// <summary>
        /// Defines that notes should be tracked based on a function taking the value assigned to the property.
        /// </summary>
        /// <param name="notesFunc"></param>
        /// <returns></returns>
        public PropertyTrackingBuilder<TViewModel, TProperty> Notes(Func<TProperty, object> notesFunc)
        {
            Check.NotNull(notesFunc, nameof(notesFunc));
            _notesFunc = notesFunc;
            return this;
        }

	    internal PropertyTrackingDefinition Build()
        {
            return new PropertyTrackingDefinition(_propertyInfo.Name,
                new Func<IViewModel, object, TrackingKey>(GetAction),
                new Func<IViewModel, object, object>(GetNotes));
        }

        private TrackingKey GetAction(IViewModel b, object data)
        {
            // The value-based function is used only when the data is a TProperty; null data or
            // data of another type falls back to the view-model-based action, which gives None if
            // none was set.
            if (_actionFunc != null && data is TProperty p)
            {
                return _actionFunc(p);
            }

            return ActionFunc((TViewModel)b, data);
        }

        private object GetNotes(IViewModel vm, object b)
        {
            if (_notesFunc != null && b is TProperty p)
            {
                return _notesFunc(p);
            }

            // Returns null when neither Notes overload was called.
            return NotesFunc?.Invoke((TViewModel)vm, b);
        }
    }
}
