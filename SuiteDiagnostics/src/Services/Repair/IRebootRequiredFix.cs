namespace Suite.Diagnostics.Services.Repair
{
    /// <summary>
    /// The repair that clears the pending-reboot markers left by a driver update.
    /// </summary>
    internal interface IRebootRequiredFix : IRepairFix
    {
    }
}
