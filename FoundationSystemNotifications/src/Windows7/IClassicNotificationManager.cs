namespace Foundation.SystemNotifications.Windows7
{
    /// <summary>
    /// The notification manager of the classic path, which shows balloon tips on the tray icon.
    /// </summary>
    public interface IClassicNotificationManager : ISystemNotificationManager
    {
    }
}
