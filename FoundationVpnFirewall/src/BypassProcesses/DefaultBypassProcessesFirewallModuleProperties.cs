/*
 * Holds the settings for the bypass-processes firewall module: an on/off flag and a list of
 * process names. It raises a change event when either stored value changes. Both getters let a
 * value from the general/routing quirks override the stored one whenever that quirk is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;

namespace Foundation.Vpn.Firewall.BypassProcesses
{
    internal sealed class DefaultBypassProcessesFirewallModuleProperties : IBypassProcessesFirewallModulePropertiesInternal
    {
        private static readonly QuirkContainer RootBypassingQuirks = Quirks.Instance[QuirkGroup.General | QuirkGroup.Routing];

        private bool _enabled;
        private IReadOnlyCollection<string> _bypassProcesses = Array.Empty<string>();

        private ValueEventHandler<bool> _enabledChanged;
        public event ValueEventHandler<bool> EnabledChanged
        {
            add => EventHelper.Add(ref _enabledChanged, value);
            remove => EventHelper.Remove(ref _enabledChanged, value);
        }

        private ValueEventHandler<IReadOnlyCollection<string>> _bypassProcessesChanged;
        public event ValueEventHandler<IReadOnlyCollection<string>> BypassProcessesChanged
        {
            add => EventHelper.Add(ref _bypassProcessesChanged, value);
            remove => EventHelper.Remove(ref _bypassProcessesChanged, value);
        }

        public IReadOnlyCollection<string> BypassProcesses
        {
            // A non-null quirk list wins; otherwise the last assigned list is returned, starting
            // as an empty array.
            get => RootBypassingQuirks.Get<IReadOnlyCollection<string>>(QuirkNames.BypassProcesses).Value ?? _bypassProcesses;
            set
            {
                Check.NotNull(value, nameof(value));

                // The reference check skips the element comparison for the same instance.
                // SequenceEqual is order-sensitive, so replacing ["a", "b"] with ["b", "a"] still
                // raises the event.
                if (_bypassProcesses == value ||
                    _bypassProcesses.SequenceEqual(value))
                {
                    return;
                }

                // Only the stored field is compared and written, so the event fires even while a
                // quirk override keeps the getter returning a different list.
                _bypassProcesses = value;
                _bypassProcessesChanged.SafeEmit(this, value);
            }
        }

        public bool Enabled
        {
            // The quirk value, converted to a nullable bool, decides when present; null falls back
            // to the stored flag.
            get => (bool?)RootBypassingQuirks.Get<Bool>(QuirkNames.BypassApps).Value ?? _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                _enabledChanged.SafeEmit(this, value);
            }
        }
    }
}
