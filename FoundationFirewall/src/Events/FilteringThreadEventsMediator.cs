/*
 * Raises the filtering thread's start and end notifications to subscribers through the two events.
 * Each raise is wrapped so that a handler's exception is logged and swallowed, and never reaches
 * the thread that called OnThreadStart or OnThreadEnd.
 */
namespace Foundation.Firewall.Events
{
    using System;

    /// <summary>
    /// Represents the internal filtering thread event notifier
    /// </summary>
    internal sealed class FilteringThreadEventsMediator : IFilteringThreadEvents, IFilteringThreadEventsInternal
    {
        private static readonly global::NLog.ILogger m_logger = global::NLog.LogManager.GetCurrentClassLogger();

        /// <inheritdoc/>
        public event EventHandler ThreadStart;

        /// <inheritdoc/>
        public event EventHandler ThreadEnd;

        /// <inheritdoc/>
        public void OnThreadStart()
        {
            try
            {
                // The null-conditional invoke makes raising a no-op when there are no subscribers;
                // if one handler throws, later handlers in the invocation list are not called.
                ThreadStart?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex, $"An error occured while emitting {nameof(ThreadStart)} event. Ignored...");
            }
        }

        /// <inheritdoc/>
        public void OnThreadEnd()
        {
            try
            {
                ThreadEnd?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex, $"An error occured while emitting {nameof(ThreadEnd)} event. Ignored...");
            }
        }
    }
}
