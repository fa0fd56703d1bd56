namespace Foundation.Common.Networking
{
    /// <summary>
    /// The kind of virtual adapter a tunnel runs on.
    /// </summary>
    public enum NetworkAdapterType
    {
        TunTap,
        WinTun
    }
}
