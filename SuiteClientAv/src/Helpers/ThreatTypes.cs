namespace Suite.Client.Av.Helpers
{
    /// <summary>
    /// Threat type names as the engine reports them in a threat's type; compared without regard
    /// to case.
    /// </summary>
    public static class ThreatTypes
    {
        public const string AdWare = "AdWare";

        public const string Backdoor = "Backdoor";

        public const string RemoteAdmin = "RemoteAdmin";

        public const string Rootkit = "Rootkit";

        public const string Spyware = "Spyware";

        public const string Trojan = "Trojan";

        public const string Ransomware = "Ransomware";

        public const string WmSevere = "WmSevere";

        public const string WmPossibleSevere = "WmPossibleSevere";

        public const string WmHeurSevere = "WmHeurSevere";
    }
}
