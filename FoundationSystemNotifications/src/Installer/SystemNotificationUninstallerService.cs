/*
 * A container-scope service that runs uninstallation when it is initialized, by handing off to
 * whichever ISystemNotificationUninstaller the registrar bound.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.SystemNotifications.Installer
{
	internal class SystemNotificationUninstallerService : IContainerScopeService
	{
		private readonly ISystemNotificationUninstaller _notificationUninstaller;

		public SystemNotificationUninstallerService(ISystemNotificationUninstaller notificationUninstaller)
		{
			_notificationUninstaller = Check.NotNull(notificationUninstaller, nameof(notificationUninstaller));
		}

		public void Initialize()
		{
			// For Win10 toasts this reaches ToastNotificationManagerCompat.Uninstall.
			_notificationUninstaller.Uninstall();
		}
	}
}
