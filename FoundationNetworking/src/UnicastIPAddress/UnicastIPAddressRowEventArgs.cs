/*
 * Carries one unicast IP address row and the kind of MIB change reported for it. It pairs with
 * IPForwardRowEventArgs, which does the same for routing rows.
 */
using System;
using Foundation.Annotations;
using Foundation.Common.Networking;

namespace Foundation.Networking.UnicastIPAddress
{
    public sealed class UnicastIPAddressRowEventArgs : EventArgs
    {
        internal UnicastIPAddressRowEventArgs(UnicastIPAddressRow row, MibNotificationType type)
        {
            // Both values are stored exactly as passed. The constructor is internal, so only code
            // in this assembly can create instances.
            m_UnicastIPAddressRow = row;
            m_Type = type;
        }

        /// <summary>
        /// Gets the unicast IP address row.
        /// </summary>
        [NotNull]
        public UnicastIPAddressRow UnicastIPAddressRow
        {
            get { return m_UnicastIPAddressRow; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public MibNotificationType Type
        {
            get { return m_Type; }
        }

        [NotNull]
        private readonly UnicastIPAddressRow m_UnicastIPAddressRow;

        private readonly MibNotificationType m_Type;
    }
}
