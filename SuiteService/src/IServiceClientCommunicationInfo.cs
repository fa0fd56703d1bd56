/*
 * Reports client connection changes through an event carrying a bool.
 */
using Foundation.Common;
using System;

namespace Suite.Service
{
    public interface IServiceClientCommunicationInfo
    {
        event EventHandler<ValueEventArgs<bool>> ClientConnectionChanged;
    }
}
