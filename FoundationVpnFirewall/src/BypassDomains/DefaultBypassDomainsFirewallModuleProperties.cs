/*
 * Stores the enabled flag and the domain list for the bypass-domains module, and raises a change
 * event when a setter stores a different value. Getters return a value from the
 * Firewall.BypassDomains quirk container when one is set, and otherwise fall back to the stored
 * field. Setters write only the field, compare against the field, and raise events from it. So
 * while an override is present, a set still raises the event, but readers keep seeing the
 * override.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.Vpn.Firewall.BypassDomains
{
	internal sealed class DefaultBypassDomainsFirewallModuleProperties : IBypassDomainsFirewallModulePropertiesInternal
	{
		private static readonly QuirkContainer s_quirks = Quirks.Instance[QuirksContainerNames.Firewall.BypassDomains];
		private bool _enabled;
		private IReadOnlyCollection<string> _bypassDomains;
		private ValueEventHandler<bool> _enabledChanged;
		private ValueEventHandler<IReadOnlyCollection<string>> _bypassDomainsChanged;

		public DefaultBypassDomainsFirewallModuleProperties()
		{
			// Starting with an empty array keeps the getter's fallback and the setter's
			// SequenceEqual from ever seeing null.
			this._bypassDomains = System.Array.Empty<string>();
		}

		public event ValueEventHandler<bool> EnabledChanged
		{
			add
			{
				ValueEventHandler<bool> orig, comp;
				orig = _enabledChanged;
				do
				{
					comp = orig;
					// Lock-free subscription: CompareExchange is retried until no other thread has
					// swapped the delegate between the read and the write.
					orig = System.Threading.Interlocked.CompareExchange(ref _enabledChanged, comp + value, comp);
				}
				while (orig != comp);
			}
			remove
			{
				ValueEventHandler<bool> orig, comp;
				orig = _enabledChanged;
				do
				{
					comp = orig;
					orig = System.Threading.Interlocked.CompareExchange(ref _enabledChanged, comp - value, comp);
				}
				while (orig != comp);
			}
		}

		public event ValueEventHandler<IReadOnlyCollection<string>> BypassDomainsChanged
		{
			add
			{
				ValueEventHandler<IReadOnlyCollection<string>> orig, comp;
				orig = _bypassDomainsChanged;
				do
				{
					comp = orig;
					orig = System.Threading.Interlocked.CompareExchange(ref _bypassDomainsChanged, comp + value, comp);
				}
				while (orig != comp);
			}
			remove
			{
				ValueEventHandler<IReadOnlyCollection<string>> orig, comp;
				orig = _bypassDomainsChanged;
				do
				{
					comp = orig;
					orig = System.Threading.Interlocked.CompareExchange(ref _bypassDomainsChanged, comp - value, comp);
				}
				while (orig != comp);
			}
		}

		public bool Enabled
		{
			get => (bool)(s_quirks.Get<global::Foundation.Common.Bool>(nameof(Enabled)).Value ?? (global::Foundation.Common.Bool)_enabled);
			set
			{
				// The comparison is against the stored field, not the value the getter would
				// return.
				if (_enabled == value)
					return;
				_enabled = value;
				_enabledChanged.SafeEmit(this, value);
			}
		}

		public IReadOnlyCollection<string> BypassDomains
		{
			get => s_quirks.Get<IReadOnlyCollection<string>>(nameof(BypassDomains)).Value ?? _bypassDomains;
			set
			{
				Check.NotNull(value, nameof(value));
				// Only identical order and identical ordinal strings count as unchanged. Setting
				// ["a","b"] over ["b","a"] stores the new list and raises the event.
				if (ReferenceEquals(_bypassDomains, value) || _bypassDomains.SequenceEqual(value))
					return;

				_bypassDomains = value;
				_bypassDomainsChanged.SafeEmit(this, value);
			}
		}
	}
}
