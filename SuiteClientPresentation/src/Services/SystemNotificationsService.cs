/*
 * Connects the system notification manager to the general settings and the application's branding.
 * Initialize adds an auto-builder that puts the installation-folder logo, cropped to a circle, on
 * notifications. It then subscribes to notification activation and to settings changes, and
 * applies the silent flag once so the manager matches the current ShowNotifications value before
 * any change arrives. Dispose removes both event subscriptions.
 */
using System;

using Foundation.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.SystemNotifications;
using Suite.Client.Settings;
using System.ComponentModel;
using Foundation.Annotations;
using System.IO;
using Foundation.Sdk;
using Foundation.Sdk.Presentation.Window;

namespace Suite.Client.Presentation.Services
{
  internal sealed partial class SystemNotificationsService : IContainerScopeService
  {
    private readonly ISystemNotificationManager notificationManager;
    private readonly IGeneralSettings generalSettings;
    private readonly IUIThreadScheduler dispatcherScheduler;
    private readonly IPathCatalog pathCatalog;
    private readonly IMainWindowControls mainWindowControls;

    public SystemNotificationsService(ISystemNotificationManager notificationManager, IGeneralSettings generalSettings, IUIThreadScheduler dispatcherScheduler, IPathCatalog pathCatalog, IMainWindowControls mainWindowControls)
    {
      this.notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
      this.generalSettings = Check.NotNull(generalSettings, nameof(generalSettings));
      this.dispatcherScheduler = Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));
      this.pathCatalog = Check.NotNull(pathCatalog, nameof(pathCatalog));
      this.mainWindowControls = Check.NotNull(mainWindowControls, nameof(mainWindowControls));
    }

    public void Initialize()
    {
      SystemNotificationHelper.AddAutoBuilder(this.notificationManager, new AppLogoAutoBuilder(pathCatalog.ApplicationInstallationPath));
      notificationManager.OnActivated += OnNotificationActivated;

      generalSettings.PropertyChanged += this.OnSettingsPropertyChenged;
      // Runs after subscribing, so the current value is applied even if ShowNotifications never
      // changes later.
      UpdateSilentMode();
    }

    public void Dispose()
    {
      generalSettings.PropertyChanged -= this.OnSettingsPropertyChenged;
      notificationManager.OnActivated -= OnNotificationActivated;
    }

    private void OnSettingsPropertyChenged(object sender, PropertyChangedEventArgs e)
    {
      // Only ShowNotifications changes are acted on. Any other property name is ignored, including
      // the null or empty name that by convention means all properties changed.
      if (e.PropertyName == nameof(IGeneralSettings.ShowNotifications))
      {
        UpdateSilentMode();
      }
    }

    private void UpdateSilentMode()
    {
      // The two values are inverted: ShowNotifications false makes IsSilent true, and true makes
      // it false.
      notificationManager.IsSilent = !generalSettings.ShowNotifications;
    }

    /// <summary>
    /// Holds the installation folder given at construction and adds the logo to every notification
    /// that the manager passes to it.
    /// </summary>
    private class AppLogoAutoBuilder : ISystemNotificationAutoBuilder
    {
      private readonly string installationFolder;

      public AppLogoAutoBuilder(string installationFolder)
      {
        this.installationFolder = installationFolder;
      }

      public void Build(ISystemNotificationBuilder builder)
      {
        // Path.Combine joins the folder and file name, so a folder of C:\App gives
        // C:\App\Logo.svg. The Uri constructor needs an absolute path here, because a relative
        // result throws UriFormatException.
        builder.AddAppLogo(new Uri(Path.Combine(installationFolder, "Logo.svg")), SystemNotificationImageCrop.Circle);
      }
    }
  }
}
