/*
 * Makes a fresh builder on every call: a new BindingRuleBuilder, or one from
 * FilteringRuleBuilder.Create using the given description.
 */
namespace Foundation.Firewall.Rules
{
    public sealed class DefaultRuleBuilderFactory : IFilteringRuleBuilderFactory, IBindingRuleBuilderFactory
    {
        public IBindingRuleBuilder CreateBindingRule()
        {
            return new BindingRuleBuilder();
        }

        public IFilteringRuleBuilder CreateFilteringRule(string description)
        {
            return FilteringRuleBuilder.Create(description);
        }
    }
}
