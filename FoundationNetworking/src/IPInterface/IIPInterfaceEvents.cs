using System;
using Foundation.Common;
using Foundation.Common.Networking;

namespace Foundation.Networking.IPInterface
{
    /// <summary>
    /// Rows of the IP interface table as they are added, changed and removed.
    /// </summary>
    public interface IIPInterfaceEvents : IDisposable
    {
        event ValueEventHandler<IPInterfaceRow> RowAdded;

        event ValueEventHandler<IPInterfaceRow> RowChanged;

        event ValueEventHandler<IPInterfaceRow> RowRemoved;
    }
}
