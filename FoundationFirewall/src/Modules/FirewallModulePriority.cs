namespace Foundation.Firewall.Modules
{
    /// <summary>
    /// The order in which the rules of modules are put in force: higher values first.
    /// </summary>
    public enum FirewallModulePriority
    {
        Passive = 0,
        ModuleLevel = 100,
        High = 200,
        RouteDomains = 300,
        UnifiedSdkSocks = 400,
        UnifiedSdkPreventIPLeak = 500,
        SdkKillSwitch = 600,
        Critical = 700,
        Maximum = 1000
    }
}
