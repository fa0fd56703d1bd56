/*
 * Provides a thin bridge to the Windows Security Center API. It queries the health of one provider
 * category and registers a callback for health changes, turning failed HRESULTs into exceptions
 * and native enums into the program's own types.
 */
using Calvotor.Sdk.Setup.Actions.Interop;
using System;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    internal static class SecurityCenterHelper
    {
        public static SecurityProviderHealth GetSecurityProviderHealth(WscSecurityProvider provider)
        {
            var hr = NativeMethods.WscGetSecurityProviderHealth(Map(provider), out var health);
            // Negative HRESULTs are failures; success codes fall through.
            if (hr < 0)
            {
                throw Marshal.GetExceptionForHR(hr);
            }

            // S_FALSE is still success here, but it is read as the Security Center service not
            // running; any other success code counts as running.
            var wscServiceRunning = hr != (int)HRESULTS.S_FALSE;
            return new SecurityProviderHealth(Map(health), wscServiceRunning);
        }

        public static IDisposable RegisterForChanges(ThreadStartRoutine callback, IntPtr context = default)
        {
            var hr = NativeMethods.WscRegisterForChanges(IntPtr.Zero, out var handle, callback, context);
            if (hr < 0)
            {
                throw Marshal.GetExceptionForHR(hr);
            }

            return handle;
        }

        private static NativeMethods.WSC_SECURITY_PROVIDER Map(WscSecurityProvider provider)
        {
            // This is a plain numeric cast, so each WscSecurityProvider value must match its
            // native counterpart.
            return (NativeMethods.WSC_SECURITY_PROVIDER)provider;
        }

        private static WscSecurityProviderHealth Map(NativeMethods.WSC_SECURITY_PROVIDER_HEALTH health)
        {
            // Health states without a mapping throw rather than being guessed.
            return health switch
            {
                NativeMethods.WSC_SECURITY_PROVIDER_HEALTH.WSC_SECURITY_PROVIDER_HEALTH_GOOD => WscSecurityProviderHealth.Good,
                NativeMethods.WSC_SECURITY_PROVIDER_HEALTH.WSC_SECURITY_PROVIDER_HEALTH_NOTMONITORED => WscSecurityProviderHealth.NotMonitored,
                NativeMethods.WSC_SECURITY_PROVIDER_HEALTH.WSC_SECURITY_PROVIDER_HEALTH_POOR => WscSecurityProviderHealth.Poor,
                NativeMethods.WSC_SECURITY_PROVIDER_HEALTH.WSC_SECURITY_PROVIDER_HEALTH_SNOOZE => WscSecurityProviderHealth.Snooze,
                _ => throw new ArgumentOutOfRangeException(nameof(health), health, "Unexpected WSC security provider health state."),
            };
        }
    }
}
