using System;
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// Resolves builders from the service registry instead of creating them, so their lifetime
    /// follows how IBindingRuleBuilder and IFilteringRuleBuilder are registered there.
    /// </summary>
    internal sealed class ContainerBasedRuleBuilderFactory : IFilteringRuleBuilderFactory, IBindingRuleBuilderFactory
    {
        private readonly IServiceRegistry m_serviceRegistry;

        public ContainerBasedRuleBuilderFactory(IServiceRegistry serviceRegistry)
        {
            m_serviceRegistry = Check.NotNull(serviceRegistry, nameof(serviceRegistry));
        }

        public IBindingRuleBuilder CreateBindingRule()
        {
            return m_serviceRegistry.GetInstance<IBindingRuleBuilder>();
        }

        /// <summary>
        /// The builder takes its description when it is made, so the registry's builder factory is
        /// resolved and handed the description.
        /// </summary>
        public IFilteringRuleBuilder CreateFilteringRule(string description)
        {
            return m_serviceRegistry.GetInstance<Func<string, IFilteringRuleBuilder>>()(description);
        }
    }
}
