/*
 * Works out whether on-access scanning can be switched on, and a reason when it cannot, from the
 * engine manager's state, and raises a change event for each. Initialize subscribes to the
 * engine's StateChanged event and then computes both values right away, so they are correct even
 * if the engine never changes state afterwards. Dispose removes that subscription. Every
 * recomputation goes through the private setters, which raise their event only when the value
 * actually changes.
 */
using System;

using Foundation.Common;
using Foundation.Composition;

using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Aura.Communicator.Services;
using Calvotor.Abstractions.Engine;

using Foundation.Annotations;

namespace Calvotor.Aura.Manager.OnAccess;

internal sealed class OnAccessGuard : IOnAccessGuard, IInitializable, IDisposable
{
    private readonly IOnAccessService onAccessService;
    private readonly IOnAccessEngineManager engineManager;

    /// <summary>
    /// Both fields keep their default values until Initialize runs the first computation.
    /// </summary>
    private bool canEnable;
    private AvOnAccessDisabledReason disabledReason;

    public OnAccessGuard(IOnAccessService onAccessService, IOnAccessEngineManager engineManager)
    {
        Check.NotNull(onAccessService, nameof(onAccessService));
        Check.NotNull(engineManager, nameof(engineManager));

        this.onAccessService = onAccessService;
        this.engineManager = engineManager;
    }

    public event EventHandler? CanEnableChanged;

    public event EventHandler? DisabledReasonChanged;

    public bool CanEnable
    {
        get => this.canEnable;
        private set
        {
            // Returning early on an equal value means repeated engine notifications with the same
            // state raise no event. The event argument carries the new value.
            if (this.canEnable == value) return;

            this.canEnable = value;
            this.CanEnableChanged?.Invoke(this, new ValueEventArgs<bool>(value));
        }
    }

    public AvOnAccessDisabledReason DisabledReason
    {
        get => this.disabledReason;
        private set
        {
            if (this.disabledReason == value) return;

            this.disabledReason = value;
            this.DisabledReasonChanged?.Invoke(this, new ValueEventArgs<AvOnAccessDisabledReason>(value));
        }
    }

    public void Initialize()
    {
        this.engineManager.StateChanged += this.HandleEngineStateChanged;
        this.UpdateBasedOnEngineState();
    }

    public void Dispose()
    {
        this.engineManager.StateChanged -= this.HandleEngineStateChanged;
    }

    private void HandleEngineStateChanged(object? sender, ValueChangedEventArgs<OnAccessEngineState> e)
    {
        this.UpdateBasedOnEngineState();
    }

    private void UpdateBasedOnEngineState()
    {
        var (canEnable, disabledReason) = this.GetEnableAndReasonBasedOnEngineState();

        // CanEnable is assigned before DisabledReason, so CanEnableChanged handlers still see the
        // previous reason.
        this.CanEnable = canEnable;
        this.DisabledReason = disabledReason;
    }

    private (bool, AvOnAccessDisabledReason) GetEnableAndReasonBasedOnEngineState()
    {
        // Only Running yields true and every other state yields false. The reason is None in both
        // arms.
        return this.engineManager.State switch
        {
            OnAccessEngineState.Running => (true, AvOnAccessDisabledReason.None),
            _ => (false, AvOnAccessDisabledReason.None)
        };
    }
}
