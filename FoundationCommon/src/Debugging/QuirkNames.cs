namespace Foundation.Common.Debugging
{
    /// <summary>
    /// Names of quirk values; each is the name it reads from the quirks file.
    /// </summary>
    public static class QuirkNames
    {
        public const string AuthApiKey = nameof(AuthApiKey);
        public const string BypassProcesses = nameof(BypassProcesses);
        public const string BypassApps = nameof(BypassApps);
    }

    public static class QuirksKeyNames
    {
        public const string KillSwitch_Active = nameof(KillSwitch_Active);
    }

    public static class QuirksContainerNames
    {
        public static class Firewall
        {
            public const string BypassDomains = nameof(Firewall) + "." + nameof(BypassDomains);
        }
    }
}
