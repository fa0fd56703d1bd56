using Suite.Common.Av;

namespace Suite.Service.Av;

/// <summary>
/// The states of the on-access drivers.
/// </summary>
public interface IAvDriversStatesInfo
{
    AvDriverState OnAccessMiniFilterDriverState { get; }

    AvDriverState OnAccessSecurityDriverState { get; }
}
