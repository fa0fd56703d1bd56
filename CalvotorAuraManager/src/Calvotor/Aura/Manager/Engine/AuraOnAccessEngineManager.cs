/*
 * Tracks the on-access engine's lifecycle as a single state value and raises StateChanged with the
 * old and new value on each real transition. Initialize logs in through the auth service.
 * Uninitialize turns off on-access scanning and then logs out. Both run under one lock, so their
 * state sequences never interleave. A failed login returns the state to Uninitialized rather than
 * leaving it at Initializing.
 */
#pragma warning disable 1591

namespace Calvotor.Aura.Manager.Engine
{
    using System;
    using Calvotor.Abstractions.Engine;
    using Calvotor.Abstractions.OnAccessScan;
    using Calvotor.Aura.Communicator.Services;
    using Foundation.Annotations;
    using Foundation.Common;
    using Microsoft.Extensions.Logging;

    internal class AuraOnAccessEngineManager : IOnAccessEngineManagerInternal
    {
        private readonly ILogger logger;

        private readonly IAuthService authService;
        private readonly IOnAccessScanControls onAccessScanControls;

        /// <summary>
        /// Shared lock for Initialize and Uninitialize. StateChanged handlers therefore run while
        /// this lock is held.
        /// </summary>
        private readonly object sync;

        private OnAccessEngineState state;

        public AuraOnAccessEngineManager(
            ILogger<AuraOnAccessEngineManager> logger,
            IAuthService authService,
            IOnAccessScanControls onAccessScanControls)
        {
            this.sync = new object();
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(authService, nameof(authService));
            Check.NotNull(onAccessScanControls, nameof(onAccessScanControls));

            this.logger = logger;
            this.authService = authService;
            this.onAccessScanControls = onAccessScanControls;
        }

        public event EventHandler<ValueChangedEventArgs<OnAccessEngineState>> StateChanged;

        public OnAccessEngineState State
        {
            get => this.state;
            // Writes of the current value are ignored, so StateChanged fires only on an actual
            // transition. For example, setting Uninitialized while already Uninitialized raises
            // nothing.
            private set
            {
                if (this.state != value)
                {
                    var oldState = this.state;
                    this.state = value;

                    this.logger.LogTrace("On-access engine state changed to {State}", value);
                    this.StateChanged.SafeInvoke(this, new ValueChangedEventArgs<OnAccessEngineState>(oldState, value));
                }
            }
        }

        public void Initialize()
        {
            lock (this.sync)
            {
                this.State = OnAccessEngineState.Initializing;
                // If Login throws, the state drops back to Uninitialized before the exception is
                // rethrown, so callers never observe a stuck Initializing state.
                try
                {
                    this.authService.Login();
                }
                catch
                {
                    this.State = OnAccessEngineState.Uninitialized;
                    throw;
                }

                this.State = OnAccessEngineState.RunningOutsideScanScope;
            }
        }

        public void Uninitialize()
        {
            lock (this.sync)
            {
                this.State = OnAccessEngineState.Uninitializing;
                // The finally block forces Uninitialized even when Disable or Logout throws. If
                // Disable throws, Logout is skipped and the exception still propagates.
                try
                {
                    this.onAccessScanControls.Disable();
                    this.authService.Logout();
                }
                finally
                {
                    this.State = OnAccessEngineState.Uninitialized;
                }
            }
        }
    }
}
