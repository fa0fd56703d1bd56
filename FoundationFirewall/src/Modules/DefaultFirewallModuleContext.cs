/*
 * Gives firewall modules one object through which they reach the filtering-thread, IP, TCP and UDP
 * event sources, create binding and filtering rule builders, and ask the owning firewall to
 * reapply rules. The injected collaborators are fixed at construction. Only Owner is mutable, and
 * it must be assigned before UpdateRules is called. Rule creation simply delegates to the matching
 * factory.
 */
namespace Foundation.Firewall.Modules
{
    using System;
    using Foundation.Annotations;
    using Events;
    using Rules;

    internal sealed class DefaultFirewallModuleContext : IFirewallModuleContextInternal
    {
        private readonly IFilteringThreadEvents m_filteringThreadEvents;
        private readonly IIPEvents m_ipEvents;
        private readonly ITcpEvents m_tcpEvents;
        private readonly IUdpEvents m_udpEvents;
        /// <summary>
        /// The only non-readonly field: it stays null until assigned through Owner, and UpdateRules
        /// depends on it.
        /// </summary>
        private IFirewall m_owner;
        private readonly IFilteringRuleBuilderFactory m_filteringRuleBuilderFactory;
        private readonly IBindingRuleBuilderFactory m_bindingRuleBuilderFactory;

        public DefaultFirewallModuleContext(
            IFilteringThreadEvents filteringThreadEvents,
            IIPEvents ipEvents,
            ITcpEvents tcpEvents,
            IUdpEvents udpEvents,
            IFilteringRuleBuilderFactory filteringRuleBuilderFactory,
            IBindingRuleBuilderFactory bindingRuleBuilderFactory)
        {
            // Every injected dependency goes through NotNull with its parameter name before being
            // stored; Owner is not among them and is set later.
            m_filteringThreadEvents = filteringThreadEvents.NotNull(nameof(filteringThreadEvents));
            m_ipEvents = ipEvents.NotNull(nameof(ipEvents));
            m_tcpEvents = tcpEvents.NotNull(nameof(tcpEvents));
            m_udpEvents = udpEvents.NotNull(nameof(udpEvents));
            m_filteringRuleBuilderFactory = filteringRuleBuilderFactory.NotNull(nameof(filteringRuleBuilderFactory));
            m_bindingRuleBuilderFactory = bindingRuleBuilderFactory.NotNull(nameof(bindingRuleBuilderFactory));
        }

        public IFilteringThreadEvents FilteringThreadEvents => m_filteringThreadEvents;

        public IIPEvents IPEvents => m_ipEvents;

        public ITcpEvents TcpEvents => m_tcpEvents;

        public IUdpEvents UdpEvents => m_udpEvents;

        public IFirewall Owner
        {
            get => m_owner;
            set => m_owner = value;
        }

        internal IFilteringRuleBuilderFactory FilteringRuleBuilderFactory => m_filteringRuleBuilderFactory;

        internal IBindingRuleBuilderFactory BindingRuleBuilderFactory => m_bindingRuleBuilderFactory;

        public IBindingRuleBuilder CreateBindingRule()
        {
            return BindingRuleBuilderFactory.CreateBindingRule();
        }

        public IFilteringRuleBuilder CreateFilteringRule(string description)
        {
            return FilteringRuleBuilderFactory.CreateFilteringRule(description);
        }

        public void UpdateRules()
        {
            // With no owner there is no firewall to forward to, so the call fails with
            // InvalidOperationException instead of a null dereference.
            if (Owner == null)
            {
                throw new InvalidOperationException();
            }

            Owner.UpdateRules();
        }
    }
}
