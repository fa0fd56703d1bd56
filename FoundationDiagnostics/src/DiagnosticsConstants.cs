namespace Foundation.Diagnostics
{
    /// <summary>
    /// Names the diagnostics share with the programs that gather them.
    /// </summary>
    public static class DiagnosticsConstants
    {
        /// <summary>
        /// The start of the names of the diagnostics tool's own data archives, which its log
        /// gathering leaves out.
        /// </summary>
        public const string SdpDiagnosticsDataZip = "SdpDiagnosticsData";
    }
}
