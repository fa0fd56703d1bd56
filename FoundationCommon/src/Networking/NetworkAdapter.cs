namespace Foundation.Common.Networking
{
    /// <summary>
    /// A network adapter as the system's device inventory (WMI Win32_NetworkAdapter) lists it.
    /// </summary>
    public sealed class NetworkAdapter
    {
        /// <summary>
        /// Stands for "no adapter".
        /// </summary>
        public static readonly NetworkAdapter EmptyAdapter = new NetworkAdapter(string.Empty, string.Empty, null, false);

        public NetworkAdapter(string name, string serviceName, long? index, bool enabled)
        {
            Name = name;
            ServiceName = serviceName;
            Index = index;
            Enabled = enabled;
        }

        public string Name { get; }

        /// <summary>
        /// The name of the driver service the adapter runs on.
        /// </summary>
        public string ServiceName { get; }

        /// <summary>
        /// The adapter's index in the device inventory; null when it has none.
        /// </summary>
        public long? Index { get; }

        public bool Enabled { get; }
    }
}
