using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent
{
    /// <summary>
    /// Base for builders that choose which action a tracked event records; TDerived lets every
    /// fluent call return the concrete builder type.
    /// </summary>
    public abstract class ActionTrackingBuilder<TViewModel, TDerived> : NotesTrackingBuilder<TViewModel, TDerived>
        where TDerived : ActionTrackingBuilder<TViewModel, TDerived>
        where TViewModel : IViewModel
    {
        /// <summary>
        /// The function to determine the action to be tracked.
        /// </summary>
        protected Func<TViewModel, object, TrackingKey> ActionFunc { get; private set; }

        protected ActionTrackingBuilder()
        {
            // Until Action is called the builder records TrackingKey.None, so ActionFunc is never
            // null.
            ActionFunc = (vm, data) => TrackingKey.None;
        }

        /// <summary>
        /// Defines that a fixed action should be tracked.
        /// </summary>
        /// <param name="action">The action to track.</param>
        /// <returns></returns>
        public TDerived Action(TrackingKey action)
        {
            Check.NotNull(action, nameof(action));
            // None is refused here because it is the value a builder reports when no action was
            // chosen.
            Check.Condition(() => action != TrackingKey.None, nameof(action), $"{action} cannot be tracked because it's the default value.");
            ActionFunc = (vm, data) => action;
            return (TDerived)this;
        }

        /// <summary>
        /// Defines that an action should be tracked based on a function that takes the view model as parameter.
        /// </summary>
        /// <param name="actionFunc"></param>
        /// <returns></returns>
        public TDerived Action(Func<TViewModel, TrackingKey> actionFunc)
        {
            Check.NotNull(actionFunc, nameof(actionFunc));
            // The event data is dropped; only the view model decides the action.
            ActionFunc = (vm, data) => actionFunc(vm);
            return (TDerived)this;
        }
    }
}
