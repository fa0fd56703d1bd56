/*
 * Registers the notification services with the composition container, picking the set of
 * implementations from the version detected by SystemNotificationHelper. Classic gets a manager, a
 * factory and a notify icon; Win10Toast gets only a manager and a factory.
 */
using Foundation.Composition;
using Foundation.SystemNotifications.Windows7;
using Foundation.SystemNotifications.Windows10;
using System;

namespace Foundation.SystemNotifications
{
  public class SystemNotificationComponent : ICompositionComponent
  {
    public void Register(ICompositionRegistrar registrar)
    {
      // Reading NotificationVersion runs the OS detection if it has not run yet.
      switch (SystemNotificationHelper.NotificationVersion)
      {
        case SystemNotificationVersion.Classic:
          registrar.RegisterSingleton<ISystemNotificationManager, ClassicNotificationManager>(false);
          registrar.RegisterSingleton<ISystemNotificationFactory, ClassicNotificationFactory>(false);
          registrar.RegisterSingleton<INotifyIcon, Foundation.SystemNotifications.Windows7.NotifyIcon>(false);
          break;
        case SystemNotificationVersion.Win10Toast:
          registrar.RegisterSingleton<ISystemNotificationManager, Win10ToastManager>(false);
          registrar.RegisterSingleton<ISystemNotificationFactory, Win10ToastFactory>(false);
          break;
        // Any other enum value throws, so a new version added to the enum needs its own case here.
        default:
          throw new NotImplementedException();
      }
    }
  }
}
