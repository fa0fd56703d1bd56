using System;

namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    /// <summary>
    /// A Security Center provider; the values are those of WSC_SECURITY_PROVIDER.
    /// </summary>
    [Flags]
    public enum WscSecurityProvider
    {
        Service = 0x40,
    }
}
