using System;

namespace Foundation.Networking.Routing
{
    /// <summary>
    /// Raises the routing table's change notifications between Enable and Disable.
    /// </summary>
    public interface IRoutingTableNotificationSource : IDisposable
    {
        event EventHandler<IPForwardRowEventArgs> RoutingTableChanged;

        void Enable();

        void Disable();
    }
}
