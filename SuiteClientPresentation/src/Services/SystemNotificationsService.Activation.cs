using Foundation.Sdk.Presentation.Threading;
using Foundation.SystemNotifications;

namespace Suite.Client.Presentation.Services
{
  internal sealed partial class SystemNotificationsService
  {
    /// <summary>
    /// A notification that no other handler took brings the main window to the front; activation
    /// may arrive off the UI thread, so the window is shown through the scheduler.
    /// </summary>
    private void OnNotificationActivated(object sender, SystemNotificationActivatedEventArgs e)
    {
      if (e.Handeled)
      {
        return;
      }

      dispatcherScheduler.Invoke(mainWindowControls.ShowAndActivate);
      e.Handeled = true;
    }
  }
}
