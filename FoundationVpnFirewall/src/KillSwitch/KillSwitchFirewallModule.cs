/*
 * Keeps a blocking rule set for the time the VPN is idle, driven by a shared block flag. Session
 * handlers set the flag after a broken or auto-terminated session that had been connected, and
 * clear it when a session starts or restarts. Turning the kill switch off, or the was-connected
 * value becoming false, also clears it. Each change of the flag reaches ApplyBlockFilterState
 * through the valuable's ValueChanged event, which installs the drop rules or an empty set and
 * asks the firewall context to update. Handlers are attached in OnInitialize and detached in
 * OnCleanup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Firewall;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using Foundation.Vpn.Firewall;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using CanBeNullAttribute = JetBrains.Annotations.CanBeNullAttribute;
using NLog;

namespace Foundation.Vpn.Firewall.KillSwitch
{
    [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.VpnIdle)]
    internal sealed class KillSwitchFirewallModule : FirewallModuleBase
    {
        [NotNull]
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        [NotNull]
        private readonly IVpnSessionEvents _vpnSessionEvents;

        [NotNull]
        private readonly IKillSwitchFirewallModulePropertiesInternal _moduleProperties;

        /// <summary>
        /// Null when the catalog yields no block-flag valuable; BlockFilterState then reads false
        /// and ignores writes, so the rule set stays empty.
        /// </summary>
        [CanBeNull]
        private readonly IValuable<Bool> _blockFilterStateValuable;

        /// <summary>
        /// Null when no was-connected valuable exists; WasConnected then reads false, and the
        /// broken and auto-terminated handlers never set the block flag.
        /// </summary>
        [CanBeNull]
        private readonly IValuable<Bool> _wasConnectedValuable;

        public KillSwitchFirewallModule(
            [NotNull] IKillSwitchFirewallModulePropertiesInternal moduleProperties,
            [NotNull] IValueProviderCatalog valueProviderCatalog,
            [NotNull] IVpnSessionEvents vpnSessionEvents)
        {
            _vpnSessionEvents = Check.NotNull(vpnSessionEvents, nameof(vpnSessionEvents));
            _moduleProperties = Check.NotNull(moduleProperties, nameof(moduleProperties));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            // Either field may end up null; every use below checks for null first.
            valueProviderCatalog.Get<Bool>(VpnV2ValueDefinitions.KillSwitch_BlockFilter).TryGetValuable(out _blockFilterStateValuable);
            valueProviderCatalog.Get<Bool>(VpnV2ValueDefinitions.KillSwitch_WasConnected).TryGetValuable(out _wasConnectedValuable);
        }

        public override FirewallModulePriority Priority
        {
            get { return FirewallModulePriority.Passive; }
        }

        [NotNull]
        private IKillSwitchFirewallModulePropertiesInternal ModuleProperties
        {
            get { return _moduleProperties; }
        }

        private bool BlockFilterState
        {
            get
            {
                return _blockFilterStateValuable?.Value ?? false;
            }
            set
            {
                if (_blockFilterStateValuable == null)
                {
                    return;
                }

                _blockFilterStateValuable.Value = value;
            }
        }

        private bool WasConnected
        {
            get { return _wasConnectedValuable?.Value ?? false; }
        }

        protected override void OnInitialize()
        {
            Logger.Trace("Initialize");

            _vpnSessionEvents.SessionStarted += HandleConnected;
            _vpnSessionEvents.SessionRestarted += HandleConnected;
            _vpnSessionEvents.ConnectionBroken += HandleBroken;
            _vpnSessionEvents.SessionAutoTerminated += HandleAutoTerminated;

            ModuleProperties.EnabledChanged += HandleKillSwitchEnabledChanged;

            if (_blockFilterStateValuable != null)
            {
                _blockFilterStateValuable.ValueChanged += HandleBlockFilterStateChanged;
            }

            if (_wasConnectedValuable != null)
            {
                _wasConnectedValuable.ValueChanged += HandleWasConnectedChanged;
            }

            // Applies the current state once at startup, so a block flag that is already true with
            // the kill switch on installs the drop rules at once instead of waiting for a change
            // event.
            ApplyBlockFilterState();
        }

        protected override void OnCleanup()
        {
            Logger.Trace("Cleanup");

            // Detaches each handler attached in OnInitialize; the installed rule set is not
            // touched here.
            _vpnSessionEvents.SessionStarted -= HandleConnected;
            _vpnSessionEvents.SessionRestarted -= HandleConnected;
            _vpnSessionEvents.ConnectionBroken -= HandleBroken;
            _vpnSessionEvents.SessionAutoTerminated -= HandleAutoTerminated;

            ModuleProperties.EnabledChanged -= HandleKillSwitchEnabledChanged;

            if (_blockFilterStateValuable != null)
            {
                _blockFilterStateValuable.ValueChanged -= HandleBlockFilterStateChanged;
            }

            if (_wasConnectedValuable != null)
            {
                _wasConnectedValuable.ValueChanged -= HandleWasConnectedChanged;
            }
        }

        private void HandleConnected(object sender, ValueEventArgs<IVpnConnectionInfo> e)
        {
            Logger.Trace("Connection started");

            // The flag is cleared only when it is set, so a connect with the flag already false
            // causes no write and no rule update.
            if (ModuleProperties.Enabled && BlockFilterState)
            {
                Logger.Info(CultureInfo.InvariantCulture, "{0} Connection established - disable IPv6 leak protection", "Connection started");
                BlockFilterState = false;
            }
        }

        private void HandleBroken(object sender, EventArgs e)
        {
            Logger.Trace("Connection broken");

            // WasConnected gates this, so a break before any session had connected leaves the flag
            // as it is.
            if (ModuleProperties.Enabled && WasConnected)
            {
                Logger.Info(CultureInfo.InvariantCulture, "{0} Connection abnormally terminated - enabling IPv6 leak protection", "Connection broken");
                BlockFilterState = true;
            }
        }

        private void HandleAutoTerminated(object sender, ValueEventArgs<Reason> e)
        {
            Logger.Trace("Connection automatically terminated");

            if (ModuleProperties.Enabled && WasConnected)
            {
                // Only network loss, sleep and reconnect set the flag; any other auto-termination
                // reason leaves the rules unchanged.
                if (e.Value == VpnConnectionReason.Network || e.Value == VpnConnectionReason.Sleep || e.Value == VpnConnectionReason.Reconnect)
                {
                    Logger.Info(CultureInfo.InvariantCulture, "{0} Reason for VPN disconnect: {1} - enabling IPv6 leak protection", "Connection automatically terminated", e.Value);
                    // Setting the flag does not install rules directly;
                    // HandleBlockFilterStateChanged applies them when the valuable reports the
                    // change.
                    BlockFilterState = true;
                }
            }
        }

        private void HandleKillSwitchEnabledChanged(object sender, ValueEventArgs<bool> e)
        {
            Logger.Trace<string, string, bool>(CultureInfo.InvariantCulture, "{0}.{1}: {2}", nameof(ModuleProperties), nameof(ModuleProperties.Enabled), e.Value);

            var moduleEnabled = e.Value;
            // Only switching off is handled here, and clearing the flag leads to the empty rule
            // set. Switching on writes nothing, so the flag and the rules stay as they were.
            if (BlockFilterState && !moduleEnabled)
            {
                BlockFilterState = false;
            }
        }

        private void HandleBlockFilterStateChanged(object sender, ValueEventArgs<Bool> e)
        {
            Logger.Trace<string, string, Bool>(CultureInfo.InvariantCulture, "{0}.{1}: {2}", nameof(_blockFilterStateValuable), nameof(_blockFilterStateValuable.Value), e.Value);

            ApplyBlockFilterState();
        }

        private void ApplyBlockFilterState()
        {
            // The condition is read from the current state, not from a changed value. If either
            // the kill switch or the block flag is off, the rule set is empty.
            FilteringRules = !ModuleProperties.Enabled || !BlockFilterState
                ? Array.Empty<FilteringRule>()
                : CreateDropRules();

            // The context is asked to update after each assignment, including when the new set is
            // empty.
            UpdateFirewallContext();
        }

        private void HandleWasConnectedChanged(object sender, ValueEventArgs<Bool> e)
        {
            Logger.Trace<string, string, Bool>(CultureInfo.InvariantCulture, "{0}.{1}: {2}", nameof(_wasConnectedValuable), nameof(_wasConnectedValuable.Value), e.Value);

            var wasConnected = e.Value;
            // For example, the was-connected value going from true to false while the kill switch
            // is on and the flag is set clears the flag, which ends in an empty rule set.
            if (ModuleProperties.Enabled && BlockFilterState && !wasConnected)
            {
                BlockFilterState = false;
            }
        }

        private void UpdateFirewallContext()
        {
            Context.UpdateRules();
        }

        /// <summary>
        /// Builds the drop set in this order: the ICMP block rules, a DNS block, a block-everything
        /// rule, then a permit for the service process. A new list is returned on each call.
        /// </summary>
        private IReadOnlyCollection<FilteringRule> CreateDropRules()
        {
            var rules = new List<FilteringRule>();

            rules.AddRange(Context.CreateBlockIcmpRules());
            rules.Add(Context.CreateBlockDnsRule());
            rules.Add(Context.CreateBlockEverythingRule());
            rules.Add(Context.CreatePermitServiceProcessRule());

            return rules;
        }
    }
}
