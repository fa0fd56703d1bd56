/*
 * Holds the kill switch flag and raises EnabledChanged when the stored field changes. The getter
 * returns the KillSwitch_Active debugging quirk value whenever that quirk has one, and otherwise
 * the stored field.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Foundation.Vpn.Firewall.KillSwitch
{
    public class DefaultKillSwitchFirewallModuleProperties : IKillSwitchFirewallModulePropertiesInternal
    {
        [NotNull]
        private static readonly QuirkContainer Quirks = Foundation.Common.Debugging.Quirks.Instance["KillSwitch"];

        private bool _enabled;

        public event ValueEventHandler<bool> EnabledChanged;

        public bool Enabled
        {
            // The setter compares and stores only the field, so an assignment still raises
            // EnabledChanged even while a quirk value decides what this getter returns.
            get { return (bool)(Quirks.Get<Bool>(QuirksKeyNames.KillSwitch_Active).Value ?? (Bool)_enabled); }
            set
            {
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
