namespace Foundation.Firewall.Modules
{
    using System.Collections.Generic;

    /// <summary>
    /// Offers the firewall a set of modules to run.
    /// </summary>
    public interface IFirewallModuleCollectionProvider
    {
        IEnumerable<IFirewallModule> Modules { get; }
    }
}
