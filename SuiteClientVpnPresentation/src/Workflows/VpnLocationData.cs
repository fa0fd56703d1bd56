/*
 * Carries a chosen VPN location as a non-null string in an immutable record that the workflow data
 * acceptor consumes.
 */
using System;
using Foundation.Annotations;

namespace Suite.Client.Vpn.Presentation.Workflows
{
    public sealed record VpnLocationData
    {
        public VpnLocationData([NotNull] String location)
        {
            Check.NotNull(location, nameof(location));

            _location = location;
        }

        public String Location => _location;

        private readonly String _location;
    }
}
