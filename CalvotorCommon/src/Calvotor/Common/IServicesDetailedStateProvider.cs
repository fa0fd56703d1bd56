using Foundation.Interop.Service;

namespace Calvotor.Common;

/// <summary>
/// Defines service state changes.
/// </summary>
public interface IServicesDetailedStateProvider
{
    /// <summary>
    /// Returns the state of the On-Access mini-filter driver.
    /// </summary>
    ServiceState OnAccessMiniFilterDriverState { get; }

    /// <summary>
    /// Returns the state of the On-Access security driver.
    /// </summary>
    ServiceState OnAccessSecurityDriverState { get; }
}
