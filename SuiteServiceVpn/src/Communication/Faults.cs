namespace Suite.Service.Vpn.Communication
{
    /// <summary>
    /// Names of the failed operations the VPN handlers report in their faults.
    /// </summary>
    internal static class Faults
    {
        public const string OperationFailedDueTo = "VPN operation failed";
    }
}
