using System;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// Where the App Center logs are sent; the host registers the source, from its settings.
    /// </summary>
    public interface IAppCenterUrlsSource
    {
        /// <summary>
        /// The absolute address the logs are posted to.
        /// </summary>
        Uri BaseAddress { get; }
    }
}
