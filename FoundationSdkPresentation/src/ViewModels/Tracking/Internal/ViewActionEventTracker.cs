/*
 * Sends view and view-action tracking events by checking the placement and action keys, building a
 * field dictionary from them and optional notes, and passing it to the injected event tracker.
 * Both methods share the same checks and field layout; they differ only in the action field and
 * the event name.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Tracking;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Internal
{
    internal sealed class ViewActionEventTracker : IViewActionEventTracker
    {
        private readonly IEventTracker eventTracker;

        public ViewActionEventTracker(IEventTracker eventTracker)
        {
            Check.NotNull(eventTracker, nameof(eventTracker));

            this.eventTracker = eventTracker;
        }

        public void TrackView(TrackingKey placement, object? notes)
        {
            Check.NotNull(placement, nameof(placement));
            // A None placement is rejected before any event is built, so nothing reaches the
            // tracker for it.
            Check.Condition(() => placement != TrackingKey.None, nameof(placement), "key_ViewPlacementCannotBeNoneForViewEvents");

            var @event = new Dictionary<string, object>
            {
                { "placement", placement.Key },
            };

            // The notes field is added only when notes exist, so a null note leaves the field out.
            if (notes != null)
            {
                @event.Add(TrackingConstants.ViewNotesEventField, notes);
            }

            eventTracker.Track(new EventMetadata(TrackingConstants.ViewEventName), @event);
        }

        public void TrackAction(TrackingKey placement, TrackingKey action, object? notes)
        {
            Check.NotNull(placement, nameof(placement));
            Check.Condition(() => placement != TrackingKey.None, nameof(placement), "key_ViewPlacementCannotBeNoneForViewEvents");

            Check.NotNull(action, nameof(action));
            // The action key gets the same null and None checks as the placement.
            Check.Condition(() => action != TrackingKey.None, nameof(action), "key_ViewPlacementCannotBeNoneForViewEvents");

            var @event = new Dictionary<string, object>
            {
                { "placement", placement.Key },
                { "action", action.Key },
            };

            if (notes != null)
            {
                @event.Add(TrackingConstants.ViewNotesEventField, notes);
            }

            // Same shape as a view event plus an action field, sent under the action event name.
            eventTracker.Track(new EventMetadata(TrackingConstants.ViewActionEventName), @event);
        }
    }
}
