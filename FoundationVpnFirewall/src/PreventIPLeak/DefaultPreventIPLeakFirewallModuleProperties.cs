/*
 * Holds the on/off switch for IP-leak prevention, letting a quirk setting override the stored
 * value when it is read, and raising EnabledChanged when the stored value changes.
 */
using Foundation.Common;
using Foundation.Common.Debugging;

namespace Foundation.Vpn.Firewall.PreventIPLeak
{
    internal sealed class DefaultPreventIPLeakFirewallModuleProperties : IPreventIPLeakFirewallModulePropertiesInternal
    {
        /// <summary>
        /// Quirks are a way to test bleeding edge/beta features without recompiling the program.
        /// </summary>
        private static readonly QuirkContainer PreventIPLeakQuirks = Quirks.Instance["PreventIPLeak"];

        private bool _enabled;

        public event ValueEventHandler<bool> EnabledChanged;

        public bool Enabled
        {
            // A non-null quirk value wins over the stored flag; for example, quirk false with
            // _enabled true reads as false.
            get => PreventIPLeakQuirks.Get<Bool>(nameof(Enabled)).Value ?? _enabled;
            set
            {
                // The comparison uses the stored flag, not the quirk-adjusted value, so the event
                // carries the new stored value.
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;

                EnabledChanged.SafeEmit(this, value);
            }
        }
    }
}
