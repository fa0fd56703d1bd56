/*
 * Undoes the toolkit's toast setup for the app through ToastNotificationManagerCompat.Uninstall,
 * which runs when the uninstaller service initializes.
 */
using Foundation.SystemNotifications.Installer;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Foundation.SystemNotifications.Windows10
{
	public class Win10ToastUninstaller : ISystemNotificationUninstaller
	{
		public void Uninstall()
		{
			ToastNotificationManagerCompat.Uninstall();
		}
	}
}
