namespace Suite.Common.Av.Communication
{
    /// <summary>
    /// The name under which the service offers the antivirus commands and queries.
    /// </summary>
    public static class AvCommunication
    {
        public static readonly string ComponentName = "av";
    }
}
