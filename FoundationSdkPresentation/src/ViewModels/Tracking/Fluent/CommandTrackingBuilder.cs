/*
 * Collects the tracked action and notes for one command property and turns them into a
 * PropertyTrackingDefinition keyed by that property's name, wrapping the typed delegates so they
 * accept any IViewModel.
 */
using Foundation.Annotations;
using System;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent
{
    public sealed class CommandTrackingBuilder<TViewModel> 
        : ActionTrackingBuilder<TViewModel, CommandTrackingBuilder<TViewModel>>
        where TViewModel : IViewModel
    {
        private readonly string _propertyName;

        internal CommandTrackingBuilder(string propertyName)
        {
            Check.NotEmpty(propertyName, nameof(propertyName));
            _propertyName = propertyName;
        }

        internal PropertyTrackingDefinition Build()
        {
            // The wrappers cast the view model back to TViewModel when invoked; if Notes was never
            // called, the notes delegate is null.
            return new PropertyTrackingDefinition(
                _propertyName,
                (Func<IViewModel, object, TrackingKey>)((b, data) => ActionFunc((TViewModel)b, data)),
                NotesFunc != null 
                    ? (Func<IViewModel, object, object>)((b, vm) => NotesFunc((TViewModel)b, vm)) 
                    : null);
        }
    }
}
