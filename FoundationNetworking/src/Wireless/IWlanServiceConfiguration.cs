namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// Which groups of wireless notifications the WLAN service registers for.
    /// </summary>
    public interface IWlanServiceConfiguration
    {
        bool RaiseOneXNotifications { get; }

        bool RaiseACMNotifications { get; }

        bool RaiseMSMNotifications { get; }

        bool RaiseSecurityNotifications { get; }

        bool RaiseIHVNotifications { get; }

        bool RaiseHnwkNotifications { get; }

        bool RaiseWFDNotifications { get; }

        bool RaiseDeviceServiceNotifications { get; }
    }
}
