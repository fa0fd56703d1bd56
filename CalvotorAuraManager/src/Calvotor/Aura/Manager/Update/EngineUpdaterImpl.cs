/*
 * Runs an update of plugins followed by the core package through a task queue, and exposes a
 * derived State and a download Progress with change events. UpdateAsync enqueues
 * UpdateInternalAsync, which raises UpdateStarted, awaits the package updater and then the engine
 * updater, and ends by raising UpdateCompleted, UpdateCanceled or UpdateFailed. State is
 * recomputed by UpdateState from two inputs: the core package's action state in the package
 * manager, and the private IsUpdating flag. This happens when that flag flips and when a core
 * package event arrives through the subscriptions made in Initialize. Dispose or DisposeAsync
 * removes those subscriptions and releases the queue's ownership token.
 */
using Calvotor.Abstractions.Update;
using Calvotor.Aura.Manager.Update.EngineUpdater;
using Calvotor.Aura.Manager.Update.PackageUpdater;
using Calvotor.PackageManager;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition;

using Microsoft.Extensions.Logging;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.Aura.Manager.Update
{
    /// <summary>
    /// Disposal detaches exactly the seven handlers that Initialize attaches, so the expected order
    /// is construct, Initialize, use, then dispose.
    /// </summary>
    internal class EngineUpdaterImpl : IEngineUpdater, IEngineUpdaterControls, IInitializable, IDisposable, IAsyncDisposable
    {
        #region Fields

        private readonly ILogger logger;
        private readonly IAuraPackageUpdater packageUpdater;
        private readonly IAuraEngineUpdater engineUpdater;
        private readonly IInstalledPackagesProvider installedPackagesProvider;
        private readonly IPackageManager packageManager;
        private readonly ITaskQueue taskQueue;

        /// <summary>
        /// Filled through the out parameter of TaskQueueFactory.CreateWithLogging in the
        /// constructor and disposed by Dispose or DisposeAsync; taskQueue itself is not disposed
        /// here.
        /// </summary>
        private readonly ITaskQueueOwnershipToken taskQueueOwnershipToken;

        /// <summary>
        /// Guards only the State setter: the comparison, the assignment and the StateChanged
        /// notification all happen under it, so handlers run while the lock is held. Progress and
        /// isUpdating are written without it.
        /// </summary>
        private readonly object stateLock = new();
        private EngineUpdateState state;
        private Percentage progress;
        private bool isUpdating;

        #endregion
        #region Events

        public event EventHandler<EngineUpdateCompletedEventArgs>? UpdateCompleted;
        public event EventHandler<ValueEventArgs<Reason>>? UpdateFailed;
        public event EventHandler<ValueEventArgs<Reason>>? UpdateStarted;
        public event EventHandler<ValueEventArgs<Reason>>? UpdateCanceled;

        /// <summary>
        /// Зримое состояние работы программы (в том числе активность проверки обновлений).
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<EngineUpdateState>>? StateChanged;

        public event EventHandler? ProgressChanged;

        #endregion
        #region Properties

        public EngineUpdateState State
        {
            get => state;
            private set
            {
                lock (stateLock)
                {
                    // Unchanged values are ignored, so repeated UpdateState calls that map to the
                    // same state raise no StateChanged.
                    if (state != value)
                    {
                        var oldValue = state;
                        state = value;
                        StateChanged.SafeInvoke(this, oldValue.ChangeTo(state));
                    }
                }
            }
        }

        /// <summary>
        /// Only OnDownloadProgressChanged writes this, so it keeps the last download percentage
        /// reported for the core package and is not reset when an update ends.
        /// </summary>
        public Percentage Progress
        {
            get => progress;
            private set
            {
                if (progress != value)
                {
                    progress = value;
                    ProgressChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Changing the flag recomputes State: with the core package Idle, setting true gives
        /// Checking and setting false gives Idle again. Assigning the current value does nothing.
        /// </summary>
        private bool IsUpdating
        {
            get => isUpdating;
            set
            {
                if (isUpdating != value)
                {
                    isUpdating = value;
                    UpdateState();
                }
            }
        }

        #endregion
        #region Constructors

        public EngineUpdaterImpl(
            ILogger<EngineUpdaterImpl> logger,
            IAuraPackageUpdater packagesUpdateService,
            IAuraEngineUpdater engineUpdater,
            IInstalledPackagesProvider installedPackagesProvider,
            IPackageManager packageManager)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(packagesUpdateService, nameof(packagesUpdateService));
            Check.NotNull(engineUpdater, nameof(engineUpdater));
            Check.NotNull(installedPackagesProvider, nameof(installedPackagesProvider));
            Check.NotNull(packageManager, nameof(packageManager));

            this.logger = logger;
            this.packageUpdater = packagesUpdateService;
            this.engineUpdater = engineUpdater;
            this.installedPackagesProvider = installedPackagesProvider;
            this.packageManager = packageManager;

            // One queue per instance; every UpdateAsync call goes through it, and the token
            // returned here is what disposal releases.
            taskQueue = TaskQueueFactory
                .CreateWithLogging(logger, out taskQueueOwnershipToken)
                .CreateCancelPrevious();
        }

        #endregion
        #region IInitializable

        /// <summary>
        /// Without this call State reacts only to IsUpdating changes and Progress never moves,
        /// because these handlers are the only path from package manager events into this class.
        /// </summary>
        public void Initialize()
        {
            packageManager.DownloadStarted += OnPackageStateChanged;
            packageManager.DownloadCompleted += OnPackageStateChanged;
            packageManager.DownloadFailed += OnPackageStateChanged;
            packageManager.InstallationStarted += OnPackageStateChanged;
            packageManager.InstallationCompleted += OnPackageStateChanged;
            packageManager.InstallationFailed += OnPackageStateChanged;
            packageManager.DownloadProgressChanged += OnDownloadProgressChanged;
        }

        #endregion
        #region IEngineUpdater

        public void Dispose()
        {
            DisposeInternal();
            ((IDisposable)taskQueueOwnershipToken).Dispose();
        }

        public async ValueTask DisposeAsync()
        {
            DisposeInternal();
            await ((IAsyncDisposable)taskQueueOwnershipToken).DisposeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the queue's task rather than running the update inline; the cancellation token
        /// seen by UpdateInternalAsync is supplied by the queue.
        /// </summary>
        public Task UpdateAsync(Reason updateReason)
        {
            return taskQueue.WithOperationName(nameof(UpdateAsync))
                .Enqueue(token => UpdateInternalAsync(updateReason, token));
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Events for other packages are ignored because UpdateState reads only the core package's
        /// action state.
        /// </summary>
        private void OnPackageStateChanged(object sender, PackageEventArgs e)
        {
            if (e.Package.MatchName(Calvotor.Aura.Agent.PackageInfo.CorePackageName))
                UpdateState();
        }

        /// <summary>
        /// Percentage.FromPercents is used here, so e.Progress is taken as a value in percents.
        /// </summary>
        private void OnDownloadProgressChanged(object sender, PackageDownloadProgressEventArgs e)
        {
            if (e.Package.MatchName(Calvotor.Aura.Agent.PackageInfo.CorePackageName))
                Progress = Percentage.FromPercents(e.Progress);
        }

        private void DisposeInternal()
        {
            packageManager.DownloadStarted -= OnPackageStateChanged;
            packageManager.DownloadCompleted -= OnPackageStateChanged;
            packageManager.DownloadFailed -= OnPackageStateChanged;
            packageManager.InstallationStarted -= OnPackageStateChanged;
            packageManager.InstallationCompleted -= OnPackageStateChanged;
            packageManager.InstallationFailed -= OnPackageStateChanged;
            packageManager.DownloadProgressChanged -= OnDownloadProgressChanged;
        }

        /// <summary>
        /// The order is fixed: plugins first, then the core. If the plugin update throws, the core
        /// update is not attempted and control goes to one of the catch blocks below.
        /// </summary>
        private async Task UpdateInternalAsync(Reason updateReason, CancellationToken cancellationToken)
        {
            logger.LogInformation("Update activated. Reason: {Reason}.", updateReason);

            IsUpdating = true;
            UpdateStarted.SafeEmit(this, updateReason);

            try
            {
                // 1. Обновляем только плагины.
                await packageUpdater.UpdateAsync(cancellationToken).ConfigureAwait(false);
                logger.LogTrace("Обновление плагинов успешно выполнено.");

                // 2. Обновляем только ядро.
                var isRestartNeeded = await engineUpdater.UpdateAsync(cancellationToken).ConfigureAwait(false);
                logger.LogTrace("Обновление ядра успешно выполнено. Перезапуск {RestartNecessity}.",
                    isRestartNeeded ? "необходим" : "не требуется");

                // In every branch IsUpdating is cleared before the outcome event, so handlers of
                // UpdateCompleted, UpdateCanceled and UpdateFailed already see the recomputed
                // State.
                IsUpdating = false;
                UpdateCompleted.SafeInvoke(this, new(updateReason, isRestartNeeded));
            }
            catch (OperationCanceledException)
            {
                IsUpdating = false;
                UpdateCanceled.SafeEmit(this, updateReason);
            }
            catch (PackageManagerException e)
            {
                // Package manager failures become UpdateFailed without ReportException; only the
                // general catch below reports the exception as well.
                logger.LogError(e, "Exception occured when downloading package '{PackageName}' for update.",
                    Calvotor.Aura.Agent.PackageInfo.CorePackageName);
                IsUpdating = false;
                UpdateFailed.SafeEmit(this, updateReason);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception occured when UPDATING '{PackageName}'.", Calvotor.Aura.Agent.PackageInfo.CorePackageName);
                IsUpdating = false;
                UpdateFailed.SafeEmit(this, updateReason);

                e.ReportException();
            }
        }

        /// <summary>
        /// Pending and Busy both map to Updating and Completed maps to Verifying. Idle maps to
        /// Checking while an update runs and to Idle otherwise. Any other PackageActiveState value
        /// throws NotImplementedException back to whoever changed IsUpdating or raised the package
        /// event.
        /// </summary>
        private void UpdateState()
        {
            var packageActiveState = packageManager.GetPackageActionState(Calvotor.Aura.Agent.PackageInfo.CorePackageName);
            State = packageActiveState switch
            {
                PackageActiveState.Idle => IsUpdating
                    ? EngineUpdateState.Checking
                    : EngineUpdateState.Idle,
                PackageActiveState.Pending => EngineUpdateState.Updating,
                PackageActiveState.Busy => EngineUpdateState.Updating,
                PackageActiveState.Completed => EngineUpdateState.Verifying,
                _ => throw new NotImplementedException(),
            };
        }

        #endregion
    }
}
