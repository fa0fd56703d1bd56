/*
 * Crop choices for AddInlineImage and AddAppLogo images; Default is the builders' default
 * argument.
 */
namespace Foundation.SystemNotifications
{
    public enum SystemNotificationImageCrop
    {
        Default,
        None,
        Circle
    }
}
