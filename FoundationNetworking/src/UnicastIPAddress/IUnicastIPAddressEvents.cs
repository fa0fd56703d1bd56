using Foundation.Common;
using Foundation.Common.Networking;

namespace Foundation.Networking.UnicastIPAddress
{
    /// <summary>
    /// Unicast addresses as they are added to, changed on and removed from the interfaces.
    /// </summary>
    public interface IUnicastIPAddressEvents
    {
        event ValueEventHandler<UnicastIPAddressRow> RowAdded;

        event ValueEventHandler<UnicastIPAddressRow> RowChanged;

        event ValueEventHandler<UnicastIPAddressRow> RowRemoved;
    }
}
