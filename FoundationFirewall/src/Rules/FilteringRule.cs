using Foundation.Annotations;
using Foundation.Common.Networking;
using System.Collections.Immutable;
using System.Net.Sockets;
using System.Text;

namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// Defines a firewall rule that controls the flow of network traffic. Rules are immutable.
    /// </summary>
    /// <param name="description">A mandatory description for this filtering rule. Description should explain why this rule is used.</param>
    /// <seealso cref="FilteringRuleBuilder"/>
    public sealed record FilteringRule
    {

        private readonly string DescriptionInternal;
        private readonly AddressFamily AddressFamilyInternal;
        private readonly ProtocolType ProtocolTypeInternal;
        private readonly FilteringRuleDirection DirectionInternal;
        /// <summary>
        /// The field default is -1, so a rule that never sets ProcessId carries the negative
        /// "not set" marker described on ProcessId.
        /// </summary>
        private readonly int ProcessIdInternal = -1;
        private readonly string ProcessNameInternal;
        /// <summary>
        /// Defaults to an empty array instead of a default ImmutableArray, so a rule created
        /// without ports can be enumerated and printed without calling into an uninitialized array.
        /// </summary>
        private readonly ImmutableArray<int> LocalPortsInternal = ImmutableArray<int>.Empty;
        private readonly ImmutableArray<int> RemotePortsInternal = ImmutableArray<int>.Empty;
        private readonly IPNetworkPrefix LocalNetworkPrefixInternal;
        private readonly IPNetworkPrefix RemoteNetworkPrefixInternal;
        private readonly FilteringFlags FilteringFlagsInternal;
        /// <summary>
        /// Weight is a long, so any ordering by weight has the full 64-bit range to work with, and
        /// rules with equal weights are allowed.
        /// </summary>
        private readonly long WeightInternal;
        /// <summary>
        /// The description is the only required value. Every other property keeps its field default
        /// unless it is set with an init accessor or a with expression.
        /// </summary>
        public FilteringRule(string description)
        {
            // An empty description is rejected here. Because the copy constructor bypasses this
            // check, every rule derived with a with expression keeps a description that has
            // already been checked.
            Check.NotEmpty(description, nameof(description));
            DescriptionInternal = description;
        }
        /// <summary>
        /// Mandatory description for this filtering rule. Description should explain why this rule is used.
        /// If the amount of rules are to big or to many specific, each rule should be documented individually.<br/>
        /// Ex: Lets say that we want to user to be able to disallow prefixes which should be impossible to allow through any other means.
        /// In this case, our main purpose is to filter out junk traffic which he then can review. 
        /// In this case, we could group multiple rules under the same description.<br/>
        /// Ex: Lets say that we want user to be able to filter out common tracker domains, but the actual tracker domains are only communicated via UDP.
        /// Providing the tracker IPs would turn out to be impractical due to tracker ips being volatile. 
        /// We could make a tracker "service" by downloading actual trackers from, say, an online database.
        /// In this case, we should provide a more specific reason.
        /// </summary>
        public string Description => DescriptionInternal;
        /// <summary>
        /// Address family (e.g., IPv4 or IPv6) of this filtering rule.
        /// </summary>
        /// <seealso cref="AddressFamily"/>
        public AddressFamily AddressFamily
        {
            get => AddressFamilyInternal;
            init => AddressFamilyInternal = value;
        }
        /// <summary>
        /// The transport layer protocol type (such as TCP or UDP).
        /// </summary>
        /// <seealso cref="ProtocolType" />
        public ProtocolType ProtocolType
        {
            get => ProtocolTypeInternal;
            init => ProtocolTypeInternal = value;
        }
        /// <summary>
        /// The filtering direction (e.g., Inbound or Outbound).
        /// </summary>
        /// <seealso cref="FilteringRuleDirection"/>
        public FilteringRuleDirection Direction
        {
            get => DirectionInternal;
            init => DirectionInternal = value;
        }
        /// <summary>
        /// The process ID (PID) associated with this rule. If provided, the rule applies only to this process.
        /// A negative number indicates that the process ID is not set.
        /// </summary>
        /// <remarks>Setting the process ID might not be suported by all platforms and it may be ignored.</remarks>
        /// <seealso cref="ProcessName"/>
        public int ProcessId
        {
            get => ProcessIdInternal;
            init => ProcessIdInternal = value;
        }
        /// <summary>
        /// The process name associated with this rule, if specified.
        /// </summary>
        /// <remarks>Setting the process name might not be suported by all platforms and it may be ignored depending on the OS family.
        /// On Windows, this will correspond to the file name of the program itself (without the full path).</remarks>
        /// <seealso cref="ProcessId"/>
        public string ProcessName
        {
            get => ProcessNameInternal;
            init => ProcessNameInternal = value;
        }
        /// <summary>
        /// List of local TCP/UDP ports that are targeted by this rule.
        /// </summary>
        public ImmutableArray<int> LocalPorts
        {
            get => LocalPortsInternal;
            init => LocalPortsInternal = value;
        }
        /// <summary>
        /// List of remote TCP/UDP ports that are targeted by this rule.
        /// </summary>
        public ImmutableArray<int> RemotePorts
        {
            get => RemotePortsInternal;
            init => RemotePortsInternal = value;
        }
        /// <summary>
        /// A network prefix (CIDR) that specifies the local IP address range targeted by this rule. A null value indicates no restriction on the local address range.
        /// </summary>
        /// <seealso cref="IPNetworkPrefix"/>
        public IPNetworkPrefix LocalNetworkPrefix
        {
            get => LocalNetworkPrefixInternal;
            init => LocalNetworkPrefixInternal = value;
        }
        /// <summary>
        /// A network prefix (CIDR) that specifies the remote IP address range targeted by this rule. A null value indicates no restriction on the remote address range.
        /// </summary>
        /// <seealso cref="IPNetworkPrefix"/>
        public IPNetworkPrefix RemoteNetworkPrefix
        {
            get => RemoteNetworkPrefixInternal;
            init => RemoteNetworkPrefixInternal = value;
        }
        /// <summary>
        /// Additional flags that control advanced antialiasing features, such as trusting application validity or ignoring network interface constraints.
        /// </summary>
        /// <seealso cref="FilteringFlags"/>
        public FilteringFlags FilteringFlags
        {
            get => FilteringFlagsInternal;
            init => FilteringFlagsInternal = value;
        }
        /// <summary>
        /// When multiple rules are resolved together, rules are sorted according to weight. 
        /// Higher-weight rules are will be applied first.
        /// This number serves in part to resolve conficts between different rules which define the same setting.
        /// </summary>
        public long Weight
        {
            get => WeightInternal;
            init => WeightInternal = value;
        }

        /// <summary>
        /// This overrides the record's generated ToString, so it prints only the description. The
        /// full field dump is produced only through PrintMembers, which the record uses for its
        /// printed form.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// The record machinery calls this to list fields. Returning true tells the caller that
        /// members were written, so it adds the surrounding braces.
        /// </summary>
        private bool PrintMembers(StringBuilder e)
        {
            e.Append($"Description = ");
            e.Append(Description);
            e.Append("; ");
            e.Append(nameof(AddressFamily));
            e.Append(" = ");
            e.Append(AddressFamily.ToString());
            e.Append("; ");
            e.Append(nameof(ProtocolType));
            e.Append(" = ");
            e.Append(ProtocolType.ToString());
            e.Append("; ");
            e.Append(nameof(Direction));
            e.Append(" = ");
            e.Append(Direction.ToString());
            e.Append("; ");
            e.Append(nameof(ProcessId));
            e.Append(" = ");
            e.Append(ProcessId.ToString());
            e.Append("; ");
            e.Append(nameof(ProcessName));
            e.Append(" = ");
            // Appending a null ProcessName adds nothing, so an unset name shows as an empty value
            // after "ProcessName = ".
            e.Append(ProcessName);
            e.Append("; ");
            e.Append(nameof(LocalPorts));
            e.Append(" = ");
            // This prints the ImmutableArray's own ToString rather than the individual port
            // numbers.
            e.Append(LocalPorts.ToString());
            e.Append("; ");
            e.Append(nameof(RemotePorts));
            e.Append(" = ");
            e.Append(RemotePorts.ToString());
            e.Append("; ");
            e.Append(nameof(LocalNetworkPrefix));
            e.Append(" = ");
            // This calls ToString on the prefix directly, so printing a rule that has no local
            // prefix set throws a NullReferenceException.
            e.Append(LocalNetworkPrefix.ToString());
            e.Append("; ");
            e.Append(nameof(RemoteNetworkPrefix));
            e.Append(" = ");
            // As with the local prefix, a null remote prefix makes this line throw.
            e.Append(RemoteNetworkPrefix.ToString());
            e.Append("; ");
            e.Append(nameof(FilteringFlags));
            e.Append(" = ");
            e.Append(FilteringFlags.ToString());
            e.Append("; ");
            e.Append(nameof(Weight));
            e.Append(" = ");
            e.Append(Weight.ToString());
            return true;
        }

        /// <summary>
        /// Exact copy constructor
        /// </summary>
        private FilteringRule(FilteringRule original)
        {
            // A with expression calls this constructor and then applies the init setters. Each
            // copied field must be listed here, or a with expression would silently reset it to
            // its default.
            DescriptionInternal = original.DescriptionInternal;
            AddressFamilyInternal = original.AddressFamilyInternal;
            ProtocolTypeInternal = original.ProtocolTypeInternal;
            DirectionInternal = original.DirectionInternal;
            ProcessIdInternal = original.ProcessIdInternal;
            ProcessNameInternal = original.ProcessNameInternal;
            // Immutable arrays are structs that wrap a read-only array, so the copy and the
            // original can share it without either one seeing the other change.
            LocalPortsInternal = original.LocalPortsInternal;
            RemotePortsInternal = original.RemotePortsInternal;
            LocalNetworkPrefixInternal = original.LocalNetworkPrefixInternal;
            RemoteNetworkPrefixInternal = original.RemoteNetworkPrefixInternal;
            FilteringFlagsInternal = original.FilteringFlagsInternal;
            WeightInternal = original.WeightInternal;
        }
    }
}
