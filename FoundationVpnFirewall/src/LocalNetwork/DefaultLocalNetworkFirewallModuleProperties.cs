/*
 * Holds the local network access setting: a value set by quirk, when present, overrides the stored
 * flag on reads, and EnabledChanged is raised only when the stored flag changes.
 */
namespace Foundation.Vpn.Firewall.LocalNetwork
{
    using Foundation.Common;
    using Foundation.Common.Debugging;

    internal class DefaultLocalNetworkFirewallModuleProperties : ILocalNetworkFirewallModulePropertiesInternal
    {
        private static readonly QuirkContainer m_quirks = Quirks.Instance["OrganizationGaldenex"];

        private bool m_enabled;

        /// <inheritdoc cref="ILocalNetworkFirewallModuleProperties" />
        public event ValueEventHandler<bool> EnabledChanged;

        /// <inheritdoc cref="ILocalNetworkFirewallModuleProperties" />
        public bool Enabled
        {
            // The quirk wins whenever it holds a value, so a set can change m_enabled and raise
            // EnabledChanged while reads keep returning the quirk's value.
            get => m_quirks.Get<Bool>(Constants.QUIRK_ORGANIZATION_ALLOW_LOCAL_NETWORK_ACCESS_K).Value ?? m_enabled;
            set
            {
                // Setting the current stored value again returns early, so listeners hear only
                // real changes.
                if (m_enabled == value)
                {
                    return;
                }

                m_enabled = value;
                EnabledChanged.SafeEmit(this, value);
            }
        }
    }
}
