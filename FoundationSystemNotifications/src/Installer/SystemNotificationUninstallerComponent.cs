/*
 * Registers the container-scope service that runs notification uninstallation, plus the
 * ISystemNotificationUninstaller singleton that matches the detected notification version, which
 * that service receives.
 */
using Foundation.Composition;
using Foundation.SystemNotifications.Windows10;
using Foundation.SystemNotifications.Windows7;

namespace Foundation.SystemNotifications.Installer
{
	public class SystemNotificationUninstallerComponent : ICompositionComponent
	{
		public void Register(ICompositionRegistrar registrar)
		{
			registrar.AppendContainerScopeService<SystemNotificationUninstallerService>();
			// Classic maps to ClassicNotificationUninstaller and Win10Toast to
			// Win10ToastUninstaller. Any other version value makes registration throw
			// NotImplementedException.
			switch (SystemNotificationHelper.NotificationVersion)
			{
				case SystemNotificationVersion.Classic:
					registrar.RegisterSingleton<ISystemNotificationUninstaller, ClassicNotificationUninstaller>();
					break;
				case SystemNotificationVersion.Win10Toast:
					registrar.RegisterSingleton<ISystemNotificationUninstaller, Win10ToastUninstaller>();
					break;
				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
