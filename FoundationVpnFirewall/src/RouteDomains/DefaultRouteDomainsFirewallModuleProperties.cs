/*
 * Stores the enabled flag and route-domain list for the route-domains firewall module, and raises
 * a change event only when a stored value actually changes. Each getter returns the matching
 * "Firewall" debugging quirk when its value is non-null and the stored field otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;

namespace Foundation.Vpn.Firewall.RouteDomains;

internal sealed class DefaultRouteDomainsFirewallModuleProperties : IRouteDomainsFirewallModulePropertiesInternal
{
    private static readonly QuirkContainer Quirks = Common.Debugging.Quirks.Instance["Firewall"];

    private bool _enabled;

    /// <summary>
    /// Starts empty rather than null, so the setter's SequenceEqual comparison always has a
    /// collection to compare against.
    /// </summary>
    private IReadOnlyCollection<string> _routeDomains = Array.Empty<string>();

    public DefaultRouteDomainsFirewallModuleProperties()
    {
    }

    public event ValueEventHandler<bool>? EnabledChanged;

    public bool Enabled
    {
        // While the override quirk is set, the setter still updates _enabled and raises
        // EnabledChanged, but the getter keeps returning the override.
        get => Quirks.Get<Bool>("OverrideRouteDomainsEnabled").Value ?? _enabled;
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

    public event ValueEventHandler<IReadOnlyCollection<string>>? RouteDomainsChanged;

    public IReadOnlyCollection<string> RouteDomains
    {
        get => Quirks.Get<IReadOnlyCollection<string>>("OverrideRouteDomains").Value ?? _routeDomains;
        set
        {
            Check.NotNull(value, nameof(value));

            // Compares contents in order, so a new collection holding the same strings in the same
            // order raises no event, while a reordered one does.
            if (ReferenceEquals(_routeDomains, value) || _routeDomains.SequenceEqual(value))
            {
                return;
            }

            _routeDomains = value;
            RouteDomainsChanged.SafeEmit(this, value);
        }
    }
}
