using System;
using Foundation.Common;

namespace Foundation.Vpn
{
    /// <summary>
    /// Why the VPN connects or disconnects; Detail narrows the reason down. Passes as a Reason
    /// with the same name and trigger, and equals a Reason that has them.
    /// </summary>
    public sealed record VpnConnectionReason(string Name, Reason.ReasonTrigger Trigger)
    {
        public static readonly VpnConnectionReason UI = new VpnConnectionReason("UI", Reason.ReasonTrigger.User);
        public static readonly VpnConnectionReason Tray = new VpnConnectionReason("Tray", Reason.ReasonTrigger.User);
        public static readonly VpnConnectionReason Network = new VpnConnectionReason("Network", Reason.ReasonTrigger.Automatic);
        public static readonly VpnConnectionReason Sleep = new VpnConnectionReason("Sleep", Reason.ReasonTrigger.Automatic);
        public static readonly VpnConnectionReason Reconnect = new VpnConnectionReason("Reconnect", Reason.ReasonTrigger.Automatic);
        public static readonly VpnConnectionReason ApplicationRun = new VpnConnectionReason("ApplicationRun", Reason.ReasonTrigger.Automatic);
        public static readonly VpnConnectionReason AutomaticOther = new VpnConnectionReason("AutomaticOther", Reason.ReasonTrigger.Automatic);

        /// <summary>
        /// Set through an initializer or a with-expression, for example Network with { Detail =
        /// VpnConnectionReasonOption.NetworkDisconnect }.
        /// </summary>
        public VpnConnectionReasonOption Detail { get; init; }

        /// <summary>
        /// None becomes a null detail. Any other detail passes by its member name, for example
        /// NetworkUnSafe becomes "NetworkUnSafe". A null reason stays null.
        /// </summary>
        public static implicit operator Reason(VpnConnectionReason reason) =>
            reason == null ? null : new Reason(reason.Name, reason.Trigger, reason.Detail == VpnConnectionReasonOption.None ? null : reason.Detail.ToString());

        /// <summary>
        /// Compares Name (ordinal, case-sensitive) and Trigger but not Detail, so UI with any
        /// Detail equals a Reason named "UI" with trigger User. Two VpnConnectionReason values
        /// still compare by record equality, which includes Detail.
        /// </summary>
        public static bool operator ==(Reason left, VpnConnectionReason right) => right is null ? left is null : left is not null && string.Equals(left.Name, right.Name, StringComparison.Ordinal) && left.Trigger == right.Trigger;

        public static bool operator !=(Reason left, VpnConnectionReason right) => !(left == right);
    }

    public enum VpnConnectionReasonOption
    {
        None,
        Application,
        NetworkUnSafe,
        NetworkUnSafeReconnect,
        NetworkDisconnect
    }
}
