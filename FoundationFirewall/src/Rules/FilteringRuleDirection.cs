namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// The direction of the traffic a rule matches; the values are the filtering engine's.
    /// </summary>
    public enum FilteringRuleDirection
    {
        Inbound = 1,
        Outbound = 2,
        Both = 3
    }
}
