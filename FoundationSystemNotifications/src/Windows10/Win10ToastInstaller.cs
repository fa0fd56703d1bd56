/*
 * Install does nothing for Win10 toasts. Registering it still gives the installer service the
 * dependency it requires.
 */
using Foundation.SystemNotifications.Installer;

namespace Foundation.SystemNotifications.Windows10
{
	internal class Win10ToastInstaller : ISystemNotificationInstaller
	{
		public void Install()
		{
		}
	}
}
