using System;
using Foundation.Common;

namespace Calvotor.Common;

/// <summary>
/// Defines service state changes.
/// </summary>
public interface IServicesStateProvider
{
    /// <summary>
    /// Returns whether the On-Access service is running.
    /// </summary>
    bool OnAccessRunning { get; }

    /// <summary>
    /// Notifies on changes in the on-access service state (started/stopped).
    /// </summary>
    event EventHandler<ValueEventArgs<bool>> OnAccessRunningChanged;

    /// <summary>
    /// Returns whether the WSC service is running.
    /// </summary>
    bool WscRunning { get; }

    /// <summary>
    /// Notifies on changes in the WSC service state (started/stopped).
    /// </summary>
    event EventHandler<ValueEventArgs<bool>> WscRunningChanged;

    /// <summary>
    /// Returns whether the ELAM PPL service is running.
    /// </summary>
    bool ElamPplRunning { get; }

    /// <summary>
    /// Notifies on changes in the ELAM PPL service state (started/stopped).
    /// </summary>
    event EventHandler<ValueEventArgs<bool>> ElamPplRunningChanged;

    /// <summary>
    /// Refreshes services' state.
    /// </summary>
    void Refresh();
}
