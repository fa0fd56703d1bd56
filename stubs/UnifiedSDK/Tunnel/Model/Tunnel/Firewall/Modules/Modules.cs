// Stand-in for the VPN SDK's firewall modules (UnifiedSDK.Tunnel.Model.Tunnel.Firewall.Modules):
// each keeps the state and lists it is given, for the tunnel to apply.
using System;
using System.Collections.Generic;
using System.Linq;
using UnifiedSDK.Tunnel.Model.Common;

namespace UnifiedSDK.Tunnel.Model.Tunnel.Firewall.Modules
{
    public enum RuleAction
    {
        Allow,
        Drop
    }

    /// <summary>
    /// A module that is on or off.
    /// </summary>
    public class SwitchModule
    {
        private readonly object sync = new object();
        private bool enabled;

        public bool IsEnabled
        {
            get { lock (sync) { return enabled; } }
        }

        public UnifiedSDK.Tunnel.Model.State State => IsEnabled ? UnifiedSDK.Tunnel.Model.State.Enable : UnifiedSDK.Tunnel.Model.State.Disable;

        public event EventHandler<ModuleStateChangedEventArgs> StateChanged;

        public void Enable() => Set(true);

        public void Disable() => Set(false);

        private void Set(bool value)
        {
            lock (sync)
            {
                if (enabled == value)
                {
                    return;
                }

                enabled = value;
            }

            StateChanged?.Invoke(this, new ModuleStateChangedEventArgs(State));
        }
    }

    public sealed class KillSwitchModule : SwitchModule
    {
    }

    public sealed class PreventIPLeakModule : SwitchModule
    {
    }

    /// <summary>
    /// Domains sent past the tunnel.
    /// </summary>
    public sealed class BypassDomainsModule : SwitchModule
    {
        public IReadOnlyCollection<string> Domains { get; private set; } = Array.Empty<string>();

        public void UpdateDomains(IEnumerable<string> domains) => Domains = (domains ?? Enumerable.Empty<string>()).ToArray();
    }

    /// <summary>
    /// Processes whose traffic goes past the tunnel.
    /// </summary>
    public sealed class BypassProcessesModule : SwitchModule
    {
        public IReadOnlyCollection<string> Processes { get; private set; } = Array.Empty<string>();

        public void UpdateProcesses(IEnumerable<string> processes) => Processes = (processes ?? Enumerable.Empty<string>()).ToArray();
    }

    /// <summary>
    /// Domains sent through the tunnel.
    /// </summary>
    public sealed class RouteDomainsModule
    {
        public IReadOnlyCollection<string> Domains { get; private set; } = Array.Empty<string>();

        public void UpdateDomains(IEnumerable<string> domains) => Domains = (domains ?? Enumerable.Empty<string>()).ToArray();
    }

    /// <summary>
    /// Processes whose traffic goes through the tunnel.
    /// </summary>
    public sealed class RouteProcessesModule
    {
        public IReadOnlyCollection<string> Processes { get; private set; } = Array.Empty<string>();

        public void UpdateProcesses(IEnumerable<string> processes) => Processes = (processes ?? Enumerable.Empty<string>()).ToArray();
    }

    public interface ILocalNetworkModule
    {
        /// <summary>Turns the module on with what it does to local network traffic.</summary>
        void Enable(RuleAction action);

        void Disable();
    }

    public sealed class LocalNetworkModule : ILocalNetworkModule
    {
        /// <summary>What is done to local network traffic; null while the module is off.</summary>
        public RuleAction? Action { get; private set; }

        public void Enable(RuleAction action) => Action = action;

        public void Disable() => Action = null;
    }

    /// <summary>
    /// The tunnel's firewall modules.
    /// </summary>
    public sealed class FirewallProvider
    {
        public KillSwitchModule Killswitch { get; } = new KillSwitchModule();

        public PreventIPLeakModule PreventIPLeak { get; } = new PreventIPLeakModule();

        public ILocalNetworkModule LocalNetworkDefence { get; } = new LocalNetworkModule();

        public BypassDomainsModule ManualBypassDomains { get; } = new BypassDomainsModule();

        public BypassProcessesModule ManualBypassProcesses { get; } = new BypassProcessesModule();

        public RouteDomainsModule RouteViaVpnDomains { get; } = new RouteDomainsModule();

        public RouteProcessesModule RouteViaVpnProcesses { get; } = new RouteProcessesModule();
    }
}
