namespace Foundation.Firewall.Modules
{
    using System.Collections.Generic;
    using Rules;

    /// <summary>
    /// A part of the firewall that contributes rules. The firewall initializes it with a context,
    /// reads its rules whenever the context is told to update them, and cleans it up at the end.
    /// </summary>
    public interface IFirewallModule
    {
        /// <summary>
        /// Rules of modules with a higher priority are put in force before those of lower ones.
        /// </summary>
        FirewallModulePriority Priority { get; }

        IReadOnlyCollection<FilteringRule> FilteringRules { get; }

        IReadOnlyCollection<BindingRule> BindingRules { get; }

        void Initialize(IFirewallModuleContext moduleContext);

        void Cleanup();
    }
}
