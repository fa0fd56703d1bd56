using System;

namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// The product state bits of a Security Center product state value.
    /// </summary>
    [Flags]
    public enum WscSecurityProviderState
    {
        WSC_SECURITY_PROVIDER_STATE_OFF = 0x0000,
        WSC_SECURITY_PROVIDER_STATE_ON = 0x1000,
        WSC_SECURITY_PROVIDER_STATE_SNOOZED = 0x2000,
    }
}
