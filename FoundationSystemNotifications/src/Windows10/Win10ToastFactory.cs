/*
 * Creates Windows 10 toast builders tied to a manager and turns a finished builder into a
 * Win10Toast. Each builder gets this factory, so its CreateNotification calls back here.
 */
using Foundation.Annotations;
using Foundation.SystemNotifications.Base;

namespace Foundation.SystemNotifications.Windows10
{
	public class Win10ToastFactory : ISystemNotificationFactory
	{
		public ISystemNotificationBuilder CreateNotificationBuilder(ISystemNotificationManager notificationManager)
		{
			Check.NotNull(notificationManager, nameof(notificationManager));

			return new Win10ToastBuilder(notificationManager, this);
		}

		public ISystemNotification CreateNotification(ISystemNotificationBuilder notificationBuilder)
		{
			Check.NotNull(notificationBuilder, nameof(notificationBuilder));

			// The cast throws InvalidCastException for a builder that does not implement
			// IWin10ToastBuilder.
			return new Win10Toast((IWin10ToastBuilder)notificationBuilder);
		}
	}
}
