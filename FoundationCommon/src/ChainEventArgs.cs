using System;

namespace Foundation.Common
{
    /// <summary>
    /// Event arguments passed along a chain of handlers until one of them handles the event.
    /// </summary>
    public class ChainEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets whether a handler has handled the event; the handlers after it are not called.
        /// </summary>
        public bool Handeled { get; set; }
    }
}
