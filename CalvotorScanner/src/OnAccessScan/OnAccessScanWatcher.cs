/*
 * Makes on-access protection follow the user setting. Whenever the engine state, the protection
 * state or the setting changes, it compares them and calls Enable or Disable on the scan controls.
 * Initialize subscribes to the three StateChanged events and then evaluates once, so the current
 * situation is acted on without waiting for an event. Dispose removes the same three handlers.
 */
using System;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Composition;

namespace Calvotor.Scanner.OnAccessScan;

internal class OnAccessScanWatcher : IContainerScopeService, IDisposable
{
    private readonly IOnAccessEngineManager _engineManager;
    private readonly IOnAccessScanStateProvider _scanStateProvider;
    private readonly IOnAccessScanSettingProvider _settingProvider;
    private readonly IOnAccessScanControls _onAccessScanControls;

    public OnAccessScanWatcher(
        IOnAccessEngineManager engineManager,
        IOnAccessScanStateProvider scanStateProvider,
        IOnAccessScanSettingProvider settingProvider,
        IOnAccessScanControls onAccessScanControls
    )
    {
        Check.NotNull(engineManager, nameof(engineManager));
        Check.NotNull(scanStateProvider, nameof(scanStateProvider));
        Check.NotNull(settingProvider, nameof(settingProvider));
        Check.NotNull(onAccessScanControls, nameof(onAccessScanControls));

        _engineManager = engineManager;
        _scanStateProvider = scanStateProvider;
        _settingProvider = settingProvider;
        _onAccessScanControls = onAccessScanControls;
    }

    public void Initialize()
    {
        _engineManager.StateChanged += OnEngineManagerStateChanged;
        _scanStateProvider.StateChanged += OnStateProviderStateChanged;
        _settingProvider.StateChanged += OnSettingProviderStateChanged;

        CheckEnableDisableState();
    }

    public void Dispose()
    {
        _engineManager.StateChanged -= OnEngineManagerStateChanged;
        _scanStateProvider.StateChanged -= OnStateProviderStateChanged;
        _settingProvider.StateChanged -= OnSettingProviderStateChanged;
    }

    private void OnSettingProviderStateChanged(object? sender, EventArgs args) => CheckEnableDisableState();

    /// <summary>
    /// The old and new values in args are ignored; like the other handlers, it re-reads all three
    /// current states.
    /// </summary>
    private void OnEngineManagerStateChanged(object? sender, ValueChangedEventArgs<OnAccessEngineState> args) =>
        CheckEnableDisableState();

    private void OnStateProviderStateChanged(object? sender, EventArgs args) => CheckEnableDisableState();

    /// <summary>
    /// Only two combinations lead to a call, and only while the engine is Ready. Everything else,
    /// such as Enable with Protecting or any engine state other than Ready, does nothing until a
    /// later event.
    /// </summary>
    private void CheckEnableDisableState()
    {
        // The scan engine is within ready state
        if (_engineManager.State == OnAccessEngineState.Ready)
        {
            if (_settingProvider.State == AvOnAccessScanSettingState.Enable &&
                _scanStateProvider.State == AvOnAccessScanState.Disabled)
            {
                _onAccessScanControls.Enable();
                return;
            }

            // Pause and Disable both map to Disable on the controls, and no resume time is seen
            // here. Protection comes back only when the setting itself returns to Enable and
            // raises StateChanged.
            if (_settingProvider.State is AvOnAccessScanSettingState.Disable or AvOnAccessScanSettingState.Pause &&
                _scanStateProvider.State == AvOnAccessScanState.Protecting)
            {
                // On-access protection is enabled, but the setting is disabled or paused, so we should disable\suspend it.
                _onAccessScanControls.Disable();
                return;
            }
        }
    }
}
