using System;

namespace Foundation.Networking.UnicastIPAddress
{
    /// <summary>
    /// Raises the unicast address table's change notifications while it is enabled; Enable and
    /// Disable calls are counted.
    /// </summary>
    public interface IUnicastIPAddressNotificationSource
    {
        event EventHandler<UnicastIPAddressRowEventArgs> UnicastIPAddressChanged;

        void Enable();

        void Disable();
    }
}
