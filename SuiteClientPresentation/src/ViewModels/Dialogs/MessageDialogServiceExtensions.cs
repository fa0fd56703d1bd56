/*
 * Convenience overloads over IMessageDialogService that set showCancel from whether a cancel
 * button is supplied. Two-button overloads pass true. One-button overloads pass false, with
 * CustomDialogButtonParameters.Empty filling the unused cancel slot. Each overload checks the
 * service for null first, because an extension method can be called on a null reference.
 */
using Foundation.Annotations;
using Foundation.Sdk;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using System.Threading;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
	public static class MessageDialogServiceExtensions
	{
		/// <summary>
		/// For example, ApplicationUpdateDialogService passes Update and Later buttons and lands
		/// here, giving showCancel true.
		/// </summary>
		public static bool ShowDialog(this IMessageDialogService service, string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, CancellationToken cancellationToken = default)
		{
			Check.NotNull(service, nameof(service));
			return service.ShowDialog(title, message, placement, defaultCommandParameters, cancelCommandParameters, true, cancellationToken);
		}

		public static bool ShowDialog(this IMessageDialogService service, string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CancellationToken cancellationToken = default)
		{
			Check.NotNull(service, nameof(service));
			// Empty only satisfies the interface's required cancel argument; MessageDialogService
			// ignores it because showCancel is false.
			return service.ShowDialog(title, message, placement, defaultCommandParameters, CustomDialogButtonParameters.Empty, false, cancellationToken);
		}

		/// <summary>
		/// Same mapping as the two-button ShowDialog, routed to the critical variant.
		/// </summary>
		public static bool ShowCriticalDialog(this IMessageDialogService service, string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters, CancellationToken cancellationToken = default)
		{
			Check.NotNull(service, nameof(service));
			return service.ShowCriticalDialog(title, message, placement, defaultCommandParameters, cancelCommandParameters, true, cancellationToken);
		}

		public static bool ShowCriticalDialog(this IMessageDialogService service, string title, string message, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CancellationToken cancellationToken = default)
		{
			Check.NotNull(service, nameof(service));
			// Same mapping as the one-button ShowDialog, routed to the critical variant.
			return service.ShowCriticalDialog(title, message, placement, defaultCommandParameters, CustomDialogButtonParameters.Empty, false, cancellationToken);
		}
	}
}
