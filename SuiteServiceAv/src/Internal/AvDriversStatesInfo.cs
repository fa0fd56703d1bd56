/*
 * Reports the states of two on-access drivers by reading them from a service-state provider and
 * translating each ServiceState value to the matching AvDriverState.
 */
using System;
using Calvotor.Common;
using Foundation.Annotations;
using Foundation.Interop.Service;
using Suite.Common.Av;

namespace Suite.Service.Av.Internal
{


internal sealed class AvDriversStatesInfo : IAvDriversStatesInfo
{
    private readonly IServicesDetailedStateProvider _serviceStateProvider;

    public AvDriversStatesInfo(IServicesDetailedStateProvider serviceStateProvider)
    {
        _serviceStateProvider = Check.NotNull(serviceStateProvider, nameof(serviceStateProvider));
    }

    /// <summary>
    /// Each property is evaluated on every access, so every read queries the provider and nothing
    /// is cached.
    /// </summary>
    public AvDriverState OnAccessMiniFilterDriverState => ConvertToAvDriverState(_serviceStateProvider.OnAccessMiniFilterDriverState);
    public AvDriverState OnAccessSecurityDriverState => ConvertToAvDriverState(_serviceStateProvider.OnAccessSecurityDriverState);

    private static AvDriverState ConvertToAvDriverState(ServiceState state)
    {
        // This is a one-to-one mapping; a ServiceState value without an arm here throws
        // ArgumentOutOfRangeException, so a new enum member needs a matching case.
        return state switch
        {
            ServiceState.Unknown => AvDriverState.Unknown,
            ServiceState.Stopped => AvDriverState.Stopped,
            ServiceState.StartPending => AvDriverState.StartPending,
            ServiceState.StopPending => AvDriverState.StopPending,
            ServiceState.Running => AvDriverState.Running,
            ServiceState.ContinuePending => AvDriverState.ContinuePending,
            ServiceState.PausePending => AvDriverState.PausePending,
            ServiceState.Paused => AvDriverState.Paused,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
    }
}
}
