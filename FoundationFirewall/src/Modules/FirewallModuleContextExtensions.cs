namespace Foundation.Firewall.Modules
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net.Sockets;
    using Foundation.Annotations;
    using Rules;

    /// <summary>
    /// The rules modules share. Block rules have weight 0; the rule that lets this process through
    /// has weight 1, so it is put in force ahead of them.
    /// </summary>
    public static class FirewallModuleContextExtensions
    {
        /// <summary>
        /// ICMP and ICMPv6 are separate protocols, so there is one rule per address family. Each
        /// rule blocks both directions.
        /// </summary>
        public static IEnumerable<FilteringRule> CreateBlockIcmpRules([NotNull] this IFirewallModuleContext context)
        {
            Check.NotNull(context, nameof(context));
            return new[]
            {
                context.CreateFilteringRule("Block ICMP")
                    .WithProtocol(ProtocolType.Icmp)
                    .WithAddressFamily(AddressFamily.InterNetwork)
                    .WithDirection(FilteringRuleDirection.Both)
                    .WithFilteringFlags(FilteringFlags.Block)
                    .Build(),
                context.CreateFilteringRule("Block ICMPv6")
                    .WithProtocol(ProtocolType.IcmpV6)
                    .WithAddressFamily(AddressFamily.InterNetworkV6)
                    .WithDirection(FilteringRuleDirection.Both)
                    .WithFilteringFlags(FilteringFlags.Block)
                    .Build()
            };
        }

        /// <summary>
        /// Only outbound UDP to remote port 53 is blocked. No address family is set here, so the
        /// rule is not limited to IPv4 or IPv6.
        /// </summary>
        public static FilteringRule CreateBlockDnsRule([NotNull] this IFirewallModuleContext context)
        {
            Check.NotNull(context, nameof(context));
            return context.CreateFilteringRule("Block DNS")
                .WithProtocol(ProtocolType.Udp)
                .WithRemotePort(53)
                .WithDirection(FilteringRuleDirection.Outbound)
                .WithFilteringFlags(FilteringFlags.Block)
                .Build();
        }

        /// <summary>
        /// The protocol is Unspecified, so the rule is not limited to one protocol. Only the
        /// address family narrows it.
        /// </summary>
        public static FilteringRule CreateBlockIPv6Rule([NotNull] this IFirewallModuleContext context)
        {
            Check.NotNull(context, nameof(context));
            return context.CreateFilteringRule("Block IPv6")
                .WithProtocol(ProtocolType.Unspecified)
                .WithAddressFamily(AddressFamily.InterNetworkV6)
                .WithDirection(FilteringRuleDirection.Both)
                .WithFilteringFlags(FilteringFlags.Block)
                .Build();
        }

        /// <summary>
        /// No family, port, address or process is set, so this rule matches all traffic. Only a
        /// rule with a higher weight gets ahead of it.
        /// </summary>
        public static FilteringRule CreateBlockEverythingRule([NotNull] this IFirewallModuleContext context)
        {
            Check.NotNull(context, nameof(context));
            return context.CreateFilteringRule("Block everything")
                .WithProtocol(ProtocolType.Unspecified)
                .WithDirection(FilteringRuleDirection.Both)
                .WithFilteringFlags(FilteringFlags.Block)
                .Build();
        }

        /// <summary>
        /// Lets all traffic of this process through, so it can still reach its servers while
        /// everything else is blocked.
        /// </summary>
        public static FilteringRule CreatePermitServiceProcessRule([NotNull] this IFirewallModuleContext context)
        {
            Check.NotNull(context, nameof(context));
            // The Process object is disposed on return. Only its id, a plain int, is kept in the
            // rule.
            using var process = Process.GetCurrentProcess();
            // Weight is set after Build with a with expression, which copies every other field
            // unchanged. The value 1 outranks the 0 of the block rules.
            return context.CreateFilteringRule("Permit service process")
                .WithProtocol(ProtocolType.Unspecified)
                .WithProcessId(process.Id)
                .WithDirection(FilteringRuleDirection.Both)
                .WithFilteringFlags(FilteringFlags.Allow)
                .Build() with { Weight = 1 };
        }
    }
}
