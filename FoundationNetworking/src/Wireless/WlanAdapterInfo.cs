namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// The wireless network an adapter is connected to.
    /// </summary>
    public sealed class WlanAdapterInfo
    {
        public WlanAdapterInfo(string profileName, bool isSafeNetwork)
        {
            ProfileName = profileName;
            IsSafeNetwork = isSafeNetwork;
        }

        public string ProfileName { get; }

        /// <summary>
        /// True when the network uses security (encryption and authentication).
        /// </summary>
        public bool IsSafeNetwork { get; }
    }
}
