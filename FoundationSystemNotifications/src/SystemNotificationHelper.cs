/*
 * Detects which notification mechanism the OS supports and provides extension methods that build,
 * show and remove notifications through the manager each notification carries. NotificationVersion
 * stores its result in a static nullable field, so detection and its log entry run only on the
 * first read. Each extension method checks its arguments with Check.NotNull before delegating.
 */
using Foundation.Annotations;
using Foundation.SystemNotifications.Windows10;
using System;
using System.Collections.Generic;
using NLog;

namespace Foundation.SystemNotifications
{
  public static class SystemNotificationHelper
  {
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    private static SystemNotificationVersion? _notificationVersion;

    internal static SystemNotificationVersion NotificationVersion
    {
      get
      {
        if (!_notificationVersion.HasValue)
        {
          Version version = Environment.OSVersion.Version;
          // Stays null when the build is below 10.0.15063, so the log shows null rather than false
          // where toasts were never checked.
          bool? flag = null;
          if (version >= new Version(10, 0, 15063))
          {
            flag = Win10ToastHelper.IsNotificationsAvailable();
          }
          // Only true selects toasts; false and null both give Classic. For example, build
          // 10.0.14393 skips the check, leaves null and gives Classic.
          _notificationVersion = flag == true ? SystemNotificationVersion.Win10Toast : SystemNotificationVersion.Classic;
          _logger.Info("Notification service version: {0}, OS: {1}, Is Windows 10 toast notification manager available: {2}", _notificationVersion, version, flag);
        }
        return _notificationVersion.Value;
      }
    }

    public static void Show(this ISystemNotificationBuilder notificationBuilder)
    {
      Check.NotNull<ISystemNotificationBuilder>(notificationBuilder, nameof(notificationBuilder));
      // Creates the notification from the builder, then shows it through its own manager.
      notificationBuilder.CreateNotification().Show();
    }

    public static void Show(this ISystemNotification notification)
    {
      Check.NotNull<ISystemNotification>(notification, nameof(notification));
      notification.NotificationManager.ShowNotification(notification);
    }

    public static void Remove(this ISystemNotification notification)
    {
      Check.NotNull<ISystemNotification>(notification, nameof(notification));
      // Removal works by tag, so a null Tag throws, reported under the notification parameter
      // name.
      Check.NotNull<string>(notification.Tag, nameof(notification));
      notification.NotificationManager.RemoveNotification(notification.Tag, notification.Group);
    }

    public static ISystemNotificationBuilder AddArguments<T>(
      this ISystemNotificationBuilder notificationBuilder,
      IEnumerable<KeyValuePair<string, T>> arguments)
    {
      Check.NotNull<ISystemNotificationBuilder>(notificationBuilder, nameof(notificationBuilder));
      Check.NotNull<IEnumerable<KeyValuePair<string, T>>>(arguments, nameof(arguments));
      foreach (KeyValuePair<string, T> keyValuePair in arguments)
        notificationBuilder.AddArgument(keyValuePair.Key, (object)keyValuePair.Value);
      // Returns the same builder so that calls can be chained.
      return notificationBuilder;
    }

    public static void AddAutoBuilder(
      this ISystemNotificationManager notificationManager,
      ISystemNotificationAutoBuilder autoBuilder)
    {
      Check.NotNull<ISystemNotificationManager>(notificationManager, nameof (notificationManager));
      Check.NotNull<ISystemNotificationAutoBuilder>(autoBuilder, nameof (autoBuilder));
      // Adds to the manager's collection with no check for duplicates.
      notificationManager.SystemNotificationAutoBuilders.Add(autoBuilder);
    }
  }
}
