/*
 * A container-scope service that runs installation when it is initialized, by handing off to
 * whichever ISystemNotificationInstaller the registrar bound.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.SystemNotifications.Installer
{
	internal class SystemNotificationInstallerService : IContainerScopeService
	{
		private readonly ISystemNotificationInstaller _notificationInstaller;

		public SystemNotificationInstallerService(ISystemNotificationInstaller notificationInstaller)
		{
			_notificationInstaller = Check.NotNull(notificationInstaller, nameof(notificationInstaller));
		}

		public void Initialize()
		{
			// What this does depends entirely on the notification version chosen at registration.
			_notificationInstaller.Install();
		}
	}
}
