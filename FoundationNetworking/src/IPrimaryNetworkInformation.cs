using System.ComponentModel;

namespace Foundation.Networking
{
    /// <summary>
    /// Describes the network the primary interface is connected to; each property raises
    /// PropertyChanged when it changes.
    /// </summary>
    public interface IPrimaryNetworkInformation : INotifyPropertyChanged
    {
        string Name { get; }

        bool IsSecure { get; }

        bool IsWireless { get; }

        bool IsConnectedToNetwork { get; }
    }
}
