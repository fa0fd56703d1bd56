/*
 * Asynchronously supplies the platform events URL as a Uri.
 */
using System;
using System.Threading.Tasks;

namespace Foundation.Tracking.AuraPlatform.Abstraction
{
    public interface IPlatformEventApiUrlsSource
    {
        Task<Uri> GetPlatformEventsUrlAsync();
    }
}
