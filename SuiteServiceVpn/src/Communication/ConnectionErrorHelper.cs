/*
 * Turns a failed VPN connect into a ConnectionFailedReason: only an adapter exception obtained
 * through TryUnwrapInnerException is examined, and its adapter status is translated case by case;
 * any other exception yields Unknown.
 */
using System;
using Foundation.Common.Extensions;
using Foundation.Vpn;
using AuraVpn = Foundation.Common.Networking.NetworkAdapterStatus;
using CommonVpn = Suite.Common.Vpn.ConnectionFailedReason;


namespace Suite.Service.Vpn.Communication
{
    internal static class ConnectionErrorHelper
    {
        public static CommonVpn GetConnectionFailedStateByException(Exception exception)
        {
            var result = CommonVpn.Unknown;

            if (exception.TryUnwrapInnerException(out VpnAdapterException vpnException))
            {
                result = ToConnectionFailedReason(vpnException.AdapterStatus);
            }

            return result;
        }

        /// <summary>
        /// Five adapter statuses map one to one; every other status becomes VpnAdapterUnknownError,
        /// which keeps an adapter fault of unmapped kind apart from the plain Unknown used when no
        /// adapter exception was found.
        /// </summary>
        private static CommonVpn ToConnectionFailedReason(AuraVpn status)
        {
            switch (status)
            {
                case AuraVpn.AdapterNotInstalled:
                    return CommonVpn.VpnAdapterNotInstalled;
                case AuraVpn.AdapterOutdatedVersion:
                    return CommonVpn.VpnAdapterOutdated;
                case AuraVpn.AdapterStateMalfunction:
                    return CommonVpn.VpnAdapterMalfunction;
                case AuraVpn.AdapterIpAddressNotObtained:
                    return CommonVpn.VpnAdapterIpNotObtained;
                case AuraVpn.AdapterNotFound:
                    return CommonVpn.VpnAdapterNotFound;
                default:
                    return CommonVpn.VpnAdapterUnknownError;
            }
        }
    }
}
