/*
 * Works out, once on a background queue, whether the drivers took effect without a reboot and
 * publishes that as a global tracking property. The result compares the recorded install time with
 * the system boot time, then checks whether a `MirrorLocation` value exists in the data container.
 * It has three states. It is null when the install time is missing or cannot be read, which is
 * treated as an upgrade. Otherwise it is true when no mirror location is stored and false when one
 * is. `Initialized` is raised when the work ends, whether or not it succeeded.
 */
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Interop.Service;
using Foundation.Service;
using Foundation.Tracking.Distribution.Events;
using Foundation.Update;
using Microsoft.Extensions.Logging;
using IInstallationInfo = Foundation.Update.IInstallationInfo;

namespace Calvotor.Aura.Manager.Tracking
{
    internal class RealTimeDriverAppliedTrackingService :
        IContainerScopeService
    {
        #region Fields and Consts

        private readonly ILogger logger;
        private readonly IGlobalPropertyAppender globalPropertyAppender;
        private readonly ISystemBootTimeProvider systemBootTimeProvider;
        private readonly IInstallationInfo installationInfo;
        private readonly IDataContainer dataContainer;
        private readonly ITaskQueue taskQueue;
        private readonly ITaskQueueOwnershipToken taskQueueOwnershipToken;
        /// <summary>
        /// Subscribers learn through this event when the queued setup has finished, because
        /// `Initialize` itself returns before the work runs.
        /// </summary>
        private EventHandler initialized;

        #endregion

        #region Constructors

        public RealTimeDriverAppliedTrackingService(ILogger<RealTimeDriverAppliedTrackingService> logger, IGlobalPropertyAppender globalPropertyAppender,ISystemBootTimeProvider systemBootTimeProvider,IInstallationInfo installationInfo,IDataContainer dataContainer)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(globalPropertyAppender, nameof(globalPropertyAppender));
            Check.NotNull(systemBootTimeProvider, nameof(systemBootTimeProvider));
            Check.NotNull(installationInfo, nameof(installationInfo));
            Check.NotNull(dataContainer, nameof(dataContainer));

            this.logger = logger;
            this.globalPropertyAppender = globalPropertyAppender;
            this.systemBootTimeProvider = systemBootTimeProvider;
            this.installationInfo = installationInfo;
            this.dataContainer = dataContainer;
            this.taskQueue = TaskQueueFactory.CreateWithLogging(nameof(RealTimeDriverAppliedTrackingService), out this.taskQueueOwnershipToken);
        }

        #endregion

        #region IContainerService Implementation

        public void Initialize()
        {
            this.taskQueue.WithOperationName("Setup driver applied tracking").Enqueue(this.SetupDriverAppliedTracking);
        }

        #endregion

        #region Events

        public event EventHandler Initialized
        {
            add { this.initialized += value; }
            remove { this.initialized -= value; }
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            this.taskQueueOwnershipToken.Dispose();
        }

        #endregion

        #region IAsyncDisposable Implementation

        public async ValueTask DisposeAsync()
        {
            await this.taskQueueOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }

        #endregion

        #region Overrides

        private void SetupDriverAppliedTracking()
        {
            try
            {
                var isUpgrade = false;

                try
                {
                    var lastInstallTime = this.installationInfo.LastInstallTime;
                    // A `MinValue` install time is treated as no recorded install. The result is
                    // then null regardless of the mirror value.
                    if (lastInstallTime == DateTimeOffset.MinValue)
                    {
                        isUpgrade = true;
                    }
                    else
                    {
                        var bootTime = this.systemBootTimeProvider.GetBootTime();
                        // A boot later than the install means the machine restarted since
                        // installation, so the stored `DriversAppliedAfterBoot` value is
                        // overwritten with null. For example, an install at 10:00 followed by a
                        // boot at 11:00 clears it, while a boot at 09:00 leaves it unchanged.
                        if (bootTime > lastInstallTime)
                        {
                            this.dataContainer.Write("DriversAppliedAfterBoot", default(ulong?));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading the install time or boot time, or while writing
                    // the value, is logged and treated like a missing install time, so the
                    // published value becomes null.
                    isUpgrade = true;
                    this.logger.LogError(ex, "Failed to get last install time");
                }

                // Only the presence of the value matters; its content is discarded.
                var mirrorFileFound = this.dataContainer.TryRead<string>("MirrorLocation", out var _);
                // With a known install time, no mirror location gives true and a stored one gives
                // false. With an upgrade, the result is null.
                var appliedAfterBoot = isUpgrade ? (bool?) null : !mirrorFileFound;

                this.logger.LogInformation("Driver applied after boot: {value}", appliedAfterBoot);

                this.globalPropertyAppender.AddGlobalProperty("Driver_Applied_After_Reboot", appliedAfterBoot);

            }
            finally
            {
                // Because this runs in `finally`, subscribers are notified even if reading the
                // mirror value or adding the property throws. The exception still propagates to
                // the queue afterward.
                this.initialized?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
