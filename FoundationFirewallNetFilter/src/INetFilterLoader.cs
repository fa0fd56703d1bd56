namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// Loads the NetFilter driver with the handlers of its notifications.
    /// </summary>
    internal interface INetFilterLoader
    {
        void Load(NetFilterSdkEventHandler eventHandler, NetFilterSdkIPEventHandler ipEventHandler);
    }

    /// <summary>
    /// Whether the NetFilter driver is loaded and can take calls.
    /// </summary>
    internal interface INetFilterState
    {
        bool IsAvailable { get; }
    }
}
