namespace Foundation.Common.Networking.Wireless
{
    /// <summary>
    /// The current connection of a wireless interface. The default value has no profile name.
    /// </summary>
    public readonly struct WlanConnectionInfo
    {
        public WlanConnectionInfo(string profileName, bool isSecure, bool isConnected)
        {
            ProfileName = profileName;
            IsSecure = isSecure;
            IsConnected = isConnected;
        }

        public string ProfileName { get; }

        public bool IsSecure { get; }

        public bool IsConnected { get; }
    }
}
