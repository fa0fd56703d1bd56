namespace Foundation.Rpc.Server
{
    /// <summary>
    /// Messages of the faults the service sends with structured details.
    /// </summary>
    public static class FaultMessages
    {
        public const string UnauthorizedCallerFault = "The caller is not authorized to execute this command.";
    }
}
