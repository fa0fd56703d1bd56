using System;
using Foundation.Common;
using Foundation.Common.Networking;

namespace Foundation.Networking.Routing
{
    /// <summary>
    /// Routes as they are added to, changed in and removed from the routing table.
    /// </summary>
    public interface IRoutingTableEvents
    {
        event EventHandler<ValueEventArgs<IPForwardRow>> RowAdded;

        event EventHandler<ValueEventArgs<IPForwardRow>> RowRemoved;

        event EventHandler<ValueEventArgs<IPForwardRow>> RowChanged;
    }
}
