using System.Collections.Generic;

namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// Puts filtering rules in force, such as a filtering engine does.
    /// </summary>
    public interface IFilteringRuleConsumer
    {
        /// <summary>
        /// Replaces the rules in force with these, in the order given.
        /// </summary>
        void Consume(IEnumerable<FilteringRule> rules);

        /// <summary>
        /// Removes every rule in force.
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Puts binding rules in force.
    /// </summary>
    public interface IBindingRuleConsumer
    {
        /// <summary>
        /// Replaces the rules in force with these, in the order given.
        /// </summary>
        void Consume(IEnumerable<BindingRule> rules);

        /// <summary>
        /// Removes every rule in force.
        /// </summary>
        void Clear();
    }
}
