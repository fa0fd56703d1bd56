/*
 * Shows a message with an error flag and a tracking placement. When showIcon is omitted, the
 * caller passes false.
 */
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Toasts
{
    public interface IMessageToastService
    {
        void Show(string message, bool isError, TrackingKey placement, bool showIcon = false);
    }
}
