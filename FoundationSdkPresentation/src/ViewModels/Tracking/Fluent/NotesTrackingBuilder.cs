using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent
{
    /// <summary>
    /// Base for builders that attach extra notes to a tracked event; NotesFunc stays null until a
    /// Notes overload is called.
    /// </summary>
    public abstract class NotesTrackingBuilder<TViewModel, TDerived>
        where TDerived : NotesTrackingBuilder<TViewModel, TDerived>
        where TViewModel : IViewModel
    {
        /// <summary>
        /// The function to determine notes to be tracked.
        /// </summary>
        protected Func<TViewModel, object, object> NotesFunc { get; private set; }

	    /// <summary>
        /// Defines that a fixed set of notes should be tracked.
        /// </summary>
        /// <param name="notes"></param>
        /// <returns></returns>
        public TDerived Notes(object notes)
        {
            // Null is accepted here and is recorded as the notes; the last Notes call replaces any
            // earlier one.
            NotesFunc = (vm, data) => notes;
            return (TDerived)this;
        }

        /// <summary>
        /// Defines that notes should be tracked based on a function taking the view model.
        /// </summary>
        /// <param name="notesFunc"></param>
        /// <returns></returns>
        public TDerived Notes(Func<TViewModel, object> notesFunc)
        {
            Check.NotNull(notesFunc, nameof(notesFunc));
            // The event data is ignored; the notes depend only on the view model.
            NotesFunc = (vm, data) => notesFunc(vm);
            return (TDerived)this;
        }
    }
}
