namespace Foundation.Firewall.Modules
{
    using Events;
    using Rules;

    /// <summary>
    /// What the firewall gives its modules: the traffic events, rule builders, and the way to have
    /// their rules put in force again.
    /// </summary>
    public interface IFirewallModuleContext
    {
        IFilteringThreadEvents FilteringThreadEvents { get; }

        IIPEvents IPEvents { get; }

        ITcpEvents TcpEvents { get; }

        IUdpEvents UdpEvents { get; }

        IFilteringRuleBuilder CreateFilteringRule(string description);

        IBindingRuleBuilder CreateBindingRule();

        /// <summary>
        /// Puts the current rules of every module in force.
        /// </summary>
        void UpdateRules();
    }

    /// <summary>
    /// The context as the firewall that owns it sees it.
    /// </summary>
    internal interface IFirewallModuleContextInternal : IFirewallModuleContext
    {
        IFirewall Owner { get; set; }
    }
}
