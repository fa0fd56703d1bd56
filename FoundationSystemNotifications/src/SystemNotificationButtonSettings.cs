/*
 * Init-only pair of button type and after-activation behaviour for a notification button.
 */
namespace Foundation.SystemNotifications
{
  public class SystemNotificationButtonSettings
  {
    public SystemNotificationButtonType ButtonType { get; init; }

    public SystemNotificationButtonAfterActivationType ActivationType { get; init; }
  }
}
