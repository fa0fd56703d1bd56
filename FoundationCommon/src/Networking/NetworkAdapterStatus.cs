namespace Foundation.Common.Networking
{
    /// <summary>
    /// What is wrong with a tunnel's network adapter.
    /// </summary>
    public enum NetworkAdapterStatus
    {
        AdapterNotFound,
        AdapterNotInstalled,
        AdapterOutdatedVersion,
        AdapterStateMalfunction,
        AdapterIpAddressNotObtained,
        WrongConfiguration
    }
}
