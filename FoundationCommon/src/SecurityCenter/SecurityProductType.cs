namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// The kinds of products the Security Center lists (WSC_SECURITY_PROVIDER).
    /// </summary>
    public enum SecurityProductType
    {
        Firewall = 1,
        Antivirus = 4,
        AntiSpyware = 8,
    }
}
