using System;

namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    /// <summary>
    /// Whether the Security Center (WSC) service is running, with a notice when that changes.
    /// </summary>
    public interface IWscServiceStateProvider
    {
        event EventHandler IsRunningChanged;

        bool IsRunning { get; }

        bool IsSupported { get; }
    }
}
