/*
 * Pairs a server name with its addresses. It overrides ToString to produce "HydraServer { Name =
 * ..., IPs = ... }".
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

public sealed record HydraServer(string Name, IReadOnlyList<IPAddress> IPs)
{
    /// <inheritdoc />
    public override String ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("HydraServer");
        builder.Append(" { ");
        // PrintMembers always returns true, so the space before the closing brace is always added.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private Boolean PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException on deep recursion rather than overflowing the
        // stack.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("Name");
        builder.Append(" = ");
        builder.Append((Object?)Name);
        builder.Append(", ");
        builder.Append("IPs");
        builder.Append(" = ");
        // The loader passes an array, so this prints the array's type name, not the addresses.
        builder.Append((Object?)IPs);
        return true;
    }
}
