/*
 * Convenience overloads over IMessageToastService.Show that fill in the arguments callers usually
 * leave out. Each one checks the receiver for null and then forwards with showIcon false.
 * Overloads without a placement pass TrackingKey.None, and checking the message is left to the
 * service.
 */
using Foundation.Annotations;
using JetBrains.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Toasts {
    [PublicAPI]
    public static class MessageToastServiceExtensions {
        /// <summary>
        /// Like the message-only overload, except the caller picks whether the toast is styled as
        /// an error.
        /// </summary>
        public static void Show(this IMessageToastService messageToastService, string message, bool isError) {
            Check.NotNull(messageToastService, nameof(messageToastService));
            messageToastService.Show(message, isError, TrackingKey.None, false);
        }

        /// <summary>
        /// An empty message fails the check inside Show, not here.
        /// </summary>
        /// <summary>
        /// A plain message, not an error, with no placement for usage tracking.
        /// </summary>
        public static void Show(this IMessageToastService messageToastService, string message) {
            Check.NotNull(messageToastService, nameof(messageToastService));
            messageToastService.Show(message, false, TrackingKey.None, false);
        }

        /// <summary>
        /// Error toast with no tracking placement.
        /// </summary>
        public static void ShowError(this IMessageToastService messageToastService, string message) {
            Check.NotNull(messageToastService, nameof(messageToastService));
            messageToastService.Show(message, isError: true, TrackingKey.None, showIcon: false);
        }

        /// <summary>
        /// Error toast tied to a placement for usage tracking; ShowSuccess below is the same call
        /// with isError false.
        /// </summary>
        public static void ShowError(this IMessageToastService messageToastService, string message, TrackingKey placement) {
            Check.NotNull(messageToastService, nameof(messageToastService));
            messageToastService.Show(message, isError: true, placement, showIcon: false);
        }

        public static void ShowSuccess(this IMessageToastService messageToastService, string message, TrackingKey placement) {
            Check.NotNull(messageToastService, nameof(messageToastService));
            messageToastService.Show(message, isError: false, placement, showIcon: false);
        }
    }
}
