/*
 * Reports the product's security state to the status control, derived from the on-access scan
 * state, the Av feature flag and the auth state. Initialize subscribes to changes in all three,
 * and each change runs UpdateStatus again under one lock. Two fields remember what was last sent,
 * so some states are reported once rather than on every update. Dispose removes the subscriptions.
 */
namespace Suite.Service.Av.Wsc;

using System;
using global::Calvotor.Abstractions.OnAccessScan;
using global::Calvotor.Wsc;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Sdk.Features;
using Suite.Common.Account;
using Suite.Common.Av.Configuration;

internal partial class WscStatusService : IContainerScopeService, IDisposable
{
    private readonly IOnAccessScanStateProvider onAccessScanStateProvider;
    private readonly IWscProductStatusControl wscProductStatusControl;
    private readonly IFeatureManager featureManager;
    private readonly IValueProvider<AuthState> authStateProvider;
    private readonly DisposableBag disposables;
    private readonly object stateLock;
    /// <summary>
    /// True after NotPresent or Monitored was sent; it lets the Snoozed branch run once after
    /// protection stops.
    /// </summary>
    private bool statusSet;
    /// <summary>
    /// The auth state recorded when Snoozed was sent; null after any other status.
    /// </summary>
    private AuthState? lastAuthState;

    public WscStatusService(
        IOnAccessScanStateProvider onAccessScanStateProvider,
        IWscProductStatusControl wscProductStatusControl,
        IFeatureManager featureManager,
        IValueProviderCatalog valueProviderCatalog)
    {
        this.disposables = new DisposableBag(1);
        this.stateLock = new object();

        Check.NotNull(onAccessScanStateProvider, nameof(onAccessScanStateProvider));
        Check.NotNull(wscProductStatusControl, nameof(wscProductStatusControl));
        Check.NotNull(featureManager, nameof(featureManager));

        this.onAccessScanStateProvider = onAccessScanStateProvider;
        this.wscProductStatusControl = wscProductStatusControl;
        this.featureManager = featureManager;
        this.authStateProvider = valueProviderCatalog.Get<AuthState>(AvValueKeys.AuthState);
    }

    public void Initialize()
    {
        this.onAccessScanStateProvider.StateChanged += this.OnAccessScanStateProvider_StateChanged;
        this.featureManager.FeatureChanged += this.FeatureManager_FeatureChanged;

        // Only a successful observation is tracked; if it fails, auth changes alone never trigger
        // an update.
        if (this.authStateProvider.TryObserveValueChanged(this.AuthStateProvider_ValueChanged, out var subscription))
        {
            this.disposables.Add(subscription);
        }

        // Sends a status at once so the control reflects the current state before any event
        // arrives.
        this.UpdateStatus();
    }

    public void Dispose()
    {
        this.onAccessScanStateProvider.StateChanged -= this.OnAccessScanStateProvider_StateChanged;
        this.featureManager.FeatureChanged -= this.FeatureManager_FeatureChanged;
        this.disposables.Dispose();
    }

    private void OnAccessScanStateProvider_StateChanged(object? sender, EventArgs e) => this.UpdateStatus();

    private void AuthStateProvider_ValueChanged(object? sender, ValueEventArgs<AuthState> e) => this.UpdateStatus();

    private void UpdateStatus()
    {
        // The lock keeps statusSet and lastAuthState matching the last status sent when handlers
        // overlap.
        lock (this.stateLock)
        {
            // Read once so every check below in this pass uses the same auth value.
            var authState = this.authStateProvider.Value;

            // Checked first, so a disabled on-access scan wins over the feature flag.
            if (this.onAccessScanStateProvider.State == AvOnAccessScanState.Disabled)
            {
                this.wscProductStatusControl.SetStatus(SecurityState.NotPresent);
                this.statusSet = true;
                this.lastAuthState = null;

                return;
            }

            if (this.featureManager.IsFeatureEnabled(AvFeatureKeys.Av))
            {
                this.wscProductStatusControl.SetStatus(SecurityState.Monitored);
                this.statusSet = true;
                this.lastAuthState = null;

                return;
            }

            // Example: Monitored was sent, then the feature turns off while authorized:
            // Snoozed/Unmonitored is sent, statusSet becomes false and lastAuthState becomes
            // Authorized, so the next update with the same auth state sends nothing.
            if (authState != AuthState.Unauthorized && this.statusSet)
            {
                this.wscProductStatusControl.SetStatus(SecurityState.Snoozed, SecurityState.Unmonitored);

                this.statusSet = false;
                this.lastAuthState = authState;

                return;
            }

            // At startup lastAuthState is null, so Unmonitored is sent. Because an AuthState never
            // equals null, this branch sends Unmonitored again on every later update that reaches
            // it.
            if (authState != this.lastAuthState)
            {
                this.wscProductStatusControl.SetStatus(SecurityState.Unmonitored);

                this.statusSet = false;
                this.lastAuthState = null;
            }
        }
    }
}
