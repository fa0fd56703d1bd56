using Foundation.Annotations;

namespace Calvotor.Wsc
{
    /// <summary>
    /// Extensions for <see cref="IWscProductStatusControl"/>.
    /// </summary>
    public static class WscProductStatusControlExtensions
    {
        /// <summary>
        /// Sets the status of the control to a single value.
        /// </summary>
        /// <param name="statusControl">Product status control.</param>
        /// <param name="status">State of the security product.</param>
        public static void SetStatus(this IWscProductStatusControl statusControl, SecurityState status)
        {
            // Fails fast on a null receiver, since an extension method can be invoked on a null
            // reference without a null-reference error at the call site.
            Check.NotNull(statusControl);

            // Wraps the single state in a one-element array so the multi-value overload receives
            // exactly one status.
            statusControl.SetStatus(new[] { status });
        }

        /// <summary>
        /// Sets the status of the control to several values, sent in order.
        /// </summary>
        public static void SetStatus(this IWscProductStatusControl statusControl, params SecurityState[] status)
        {
            Check.NotNull(statusControl);

            statusControl.SetStatus(status);
        }
    }
}
