namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    /// <summary>
    /// The values follow declaration order, Good = 0 to Snooze = 3, so reordering changes the
    /// integers.
    /// </summary>
    public enum WscSecurityProviderHealth
    {
        Good,
        NotMonitored,
        Poor,
        Snooze,
    }
}
