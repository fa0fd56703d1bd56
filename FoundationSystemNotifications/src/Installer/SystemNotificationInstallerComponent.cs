/*
 * Registers the container-scope service that runs notification installation, plus the
 * ISystemNotificationInstaller singleton that matches the detected notification version, which
 * that service receives.
 */
using Foundation.Composition;
using Foundation.SystemNotifications.Windows10;
using Foundation.SystemNotifications.Windows7;

namespace Foundation.SystemNotifications.Installer
{
	public class SystemNotificationInstallerComponent : ICompositionComponent
	{
		public void Register(ICompositionRegistrar registrar)
		{
			registrar.AppendContainerScopeService<SystemNotificationInstallerService>();
			// Classic maps to ClassicNotificationInstaller and Win10Toast to Win10ToastInstaller.
			// Any other version value makes registration throw NotImplementedException.
			switch (SystemNotificationHelper.NotificationVersion)
			{
				case SystemNotificationVersion.Classic:
					registrar.RegisterSingleton<ISystemNotificationInstaller, ClassicNotificationInstaller>();
					break;
				case SystemNotificationVersion.Win10Toast:
					registrar.RegisterSingleton<ISystemNotificationInstaller, Win10ToastInstaller>();
					break;
				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
