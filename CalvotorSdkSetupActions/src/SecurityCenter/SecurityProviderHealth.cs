/*
 * Holds an immutable pair: a provider's mapped health state, and whether the Security Center
 * service answered as running when it was queried.
 */
namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    internal sealed record SecurityProviderHealth
    {
        internal SecurityProviderHealth(WscSecurityProviderHealth health, bool wscServiceRunning)
        {
            Health = health;
            WscServiceRunning = wscServiceRunning;
        }

        public WscSecurityProviderHealth Health { get; }

        public bool WscServiceRunning { get; }
    }
}
