/*
 * Stores a single active session record: loading it may return null, saving replaces it, and
 * resetting clears it.
 */
using Suite.Common.Vpn.Statistics;

namespace Suite.Service.Vpn.Statistics
{
    internal interface IVpnActiveSessionInfoStorage
    {
        VpnSessionInfo? LoadSession();

        void SaveSession(VpnSessionInfo sessionInfo);

        void ResetSession();
    }
}
