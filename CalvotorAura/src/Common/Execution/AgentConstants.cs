namespace Calvotor.Aura.Common.Execution
{
    /// <summary>
    /// Names tied to the suite's agent process and the folders its diagnostics are archived under.
    /// </summary>
    public static class AgentConstants
    {
        /// <summary>
        /// The agent's process name; Windows keeps its crash dumps in "Minidump-" followed by it.
        /// </summary>
        public const string ProcessName = "Agito";

        /// <summary>
        /// The report folder the newest crash dump is archived under.
        /// </summary>
        public const string MinidumpLocationName = "Minidump";

        /// <summary>
        /// The report folder the VPN SDK's logs are archived under.
        /// </summary>
        public const string PangoVpnSdkLocationName = "PangoVpnSdk";
    }
}
