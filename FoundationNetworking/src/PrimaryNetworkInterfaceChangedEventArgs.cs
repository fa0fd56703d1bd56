/*
 * Describes one change of the primary network interface: the index before the change, the index
 * after it, and a Sleeping flag. Only this assembly can create instances, and all three values are
 * fixed at construction.
 */
using System;
using Foundation.Common.Networking;

namespace Foundation.Networking
{
    public sealed class PrimaryNetworkInterfaceChangedEventArgs : EventArgs
    {
        private readonly NetworkInterfaceIndex oldValue;
        private readonly NetworkInterfaceIndex newValue;
        private readonly bool sleeping;

        internal PrimaryNetworkInterfaceChangedEventArgs(NetworkInterfaceIndex oldValue, NetworkInterfaceIndex newValue, bool sleeping)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
            this.sleeping = sleeping;
        }

        public NetworkInterfaceIndex OldValue => this.oldValue;

        public NetworkInterfaceIndex NewValue => this.newValue;

        public bool Sleeping => this.sleeping;
    }
}
