/*
 * Stores whether route-processes rules are on and which processes they cover. A debugging quirk
 * container, resolved once by the static constructor, can override what either getter returns.
 * Setters write only the backing fields, and they raise their change event only when the new value
 * really differs.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;

namespace Foundation.Vpn.Firewall.RouteProcesses
{
	/// <summary>
	/// Default implementation of <see cref="IRouteProcessesFirewallModulePropertiesInternal"/>.
	/// </summary>
	internal sealed partial class DefaultRouteProcessesFirewallModuleProperties : IRouteProcessesFirewallModulePropertiesInternal
	{
		static DefaultRouteProcessesFirewallModuleProperties() {
			Quirks = ((QuirkContainer)global::Foundation.Common.Debugging.Quirks.Instance)[QuirkContainerName];
		}

		public DefaultRouteProcessesFirewallModuleProperties() {
			// Starts empty so the getter returns a non-null list when no quirk override exists.
			_routeProcesses = [];
		}

		#region IRouteProcessesFirewallModuleProperties

		public event ValueEventHandler<bool>? EnabledChanged;
		public event ValueEventHandler<IReadOnlyCollection<string>>? RouteProcessesChanged;

		/// <inheritdoc />
		public bool Enabled {
			// A non-null quirk value wins over the backing field. The setter neither reads nor
			// clears it, so while an override is set, an assignment can still raise EnabledChanged
			// while the getter keeps returning the quirk.
			get => (bool)(Quirks.Get<Bool>(QuirkCombinationRouteProcessesEnabled).Value ?? (Bool)_enabled);
			set {
				if(_enabled == value) {
					return;
				}
					
				_enabled = value;
				EnabledChanged.SafeEmit(this, value);
			}
		}

		/// <inheritdoc />
		public IReadOnlyCollection<string> RouteProcesses {
			get => Quirks.Get<IReadOnlyCollection<string>>(QuirkCombinationRouteProcesses).Value ?? _routeProcesses;
			set {
				Check.NotNull(value, nameof(value));

				// The comparison is order-sensitive: replacing [a, b] with [b, a] counts as a
				// change and raises RouteProcessesChanged.
				if(ReferenceEquals(_routeProcesses, value) || _routeProcesses.SequenceEqual(value)) {
					return;
				}
					
				_routeProcesses = value;
				RouteProcessesChanged.SafeEmit(this, value);
			}
		}

		#endregion

		private static readonly QuirkContainer Quirks;

		private bool _enabled;
		private IReadOnlyCollection<string> _routeProcesses;
	}
}
