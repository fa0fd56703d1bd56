/*
 * Carries one routing-table row and the kind of change reported for it. RoutingTableEvents
 * receives it from the notification source and picks which event to raise based on Type.
 */
using System;
using Foundation.Annotations;
using Foundation.Common.Networking;

namespace Foundation.Networking.Routing
{
    public sealed class IPForwardRowEventArgs : EventArgs
    {
        internal IPForwardRowEventArgs(IPForwardRow row, MibNotificationType type)
        {
            m_Type = type;
            // Check.NotNull returns the row it validated, so the null check and the assignment
            // happen together; this backs the NotNull promise on the IPForwardRow property.
            m_IPForwardRow = Check.NotNull(row, "row");
        }

        /// <summary>
        /// Gets the <see cref="IPForwardRow"/>.
        /// </summary>
        [NotNull]
        public IPForwardRow IPForwardRow
        {
            get { return m_IPForwardRow; }
        }

        /// <summary>
        /// Gets the notification type.
        /// </summary>
        public MibNotificationType Type
        {
            get { return m_Type; }
        }

        [NotNull]
        private readonly IPForwardRow m_IPForwardRow;

        private readonly MibNotificationType m_Type;
    }
}
