namespace Suite.Diagnostics.Services.Repair
{
    /// <summary>
    /// The repair that re-registers the online security service.
    /// </summary>
    internal interface IOnlineSecurityFix : IRepairFix
    {
    }
}
