using System;
using System.Collections.Generic;

namespace Foundation.Tracking.Declarative
{
    /// <summary>
    /// Describes the destination of a particular event.
    /// </summary>
    public sealed class EventTarget
    {
        #region Fields

        private readonly IReadOnlyCollection<string> _values;
        /// <summary>
        /// Shared instance with no targets; its value set is empty, not null.
        /// </summary>
        public static readonly EventTarget NotSpecified = new EventTarget(Array.Empty<string>());

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EventTarget"/> class.
        /// </summary>
        /// <param name="values">
        /// The event targets.
        /// </param>
        public EventTarget(params string[] values)
        {
            // Copying into a HashSet drops duplicate targets and leaves their order unspecified;
            // the caller's array can change later without effect.
            _values = new HashSet<string>(values);
        }

        #endregion


        /// <summary>
        /// Gets the collection of targets.
        /// </summary>
        public IReadOnlyCollection<string> Values => _values;
    }
}
