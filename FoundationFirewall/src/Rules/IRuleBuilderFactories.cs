namespace Foundation.Firewall.Rules
{
    public interface IFilteringRuleBuilderFactory
    {
        /// <summary>
        /// A new builder for a rule with the given description.
        /// </summary>
        IFilteringRuleBuilder CreateFilteringRule(string description);
    }

    public interface IBindingRuleBuilderFactory
    {
        IBindingRuleBuilder CreateBindingRule();
    }
}
