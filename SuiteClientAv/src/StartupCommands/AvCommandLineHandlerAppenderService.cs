/*
 * Lets the application start a custom antivirus scan from its command line. The container service
 * registers a handler with the plugin register on Initialize and unregisters it through its
 * disposable bag on Dispose. The handler turns each scan option and the argument after it into a
 * full path and pushes it into an observable source. That source goes through BufferDebounce with
 * a one-second span, and ScanFiles receives each resulting collection of paths. ScanFiles checks
 * the subscription and the current scan state before scheduling. The handler's own Initialize must
 * run before pushed paths can reach ScanFiles.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Sdk;
using Foundation.SystemNotifications;
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnDemandScan;
using Suite.Client.StartupCommands;

namespace Suite.Client.Av.StartupCommands
{
    internal sealed class AvCommandLineHandlerAppenderService : IContainerScopeService, IDisposable
    {
        private readonly IPluginRegister<ICommandLineHandler> _commandLineHandlerPluginRegister;
        private readonly ScanFileSystemItemCommandLineHandler _scanFileSystemItemCommandLineHandler;
        private readonly DisposableBag _disposables = new DisposableBag(1);

        public AvCommandLineHandlerAppenderService(IPluginRegister<ICommandLineHandler> commandLineHandlerPluginRegister,
            ScanFileSystemItemCommandLineHandler scanFileSystemItemCommandLineHandler)
        {
            Check.NotNull(commandLineHandlerPluginRegister, nameof(commandLineHandlerPluginRegister));
            _commandLineHandlerPluginRegister = commandLineHandlerPluginRegister;
            _scanFileSystemItemCommandLineHandler = scanFileSystemItemCommandLineHandler;
        }

        public void Initialize()
        {
            // The returned registration is kept in the bag, so Dispose removes the handler from
            // the register.
            _disposables.Add(_commandLineHandlerPluginRegister.Register(_scanFileSystemItemCommandLineHandler));
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }

    internal sealed class ScanFileSystemItemCommandLineHandler : ICommandLineHandler, IInitializable, IDisposable
    {
        private readonly IScanScheduler _scanScheduler;
        private readonly IAntivirusStatusInfo _antivirusStatusInfo;
        private readonly Foundation.SystemNotifications.ISystemNotificationManager _systemNotificationManager;
        private readonly IFileSystem _fileSystem;
        private readonly Account.IAuthStateService _authControlService;
        /// <summary>
        /// Collects resolved paths between Handle and the debounced ScanFiles subscription.
        /// </summary>
        private readonly Foundation.Common.Reactive.ObservableSource<string> _filesToScan;
        private readonly DisposableBag _disposables = new DisposableBag(1);

        public ScanFileSystemItemCommandLineHandler(IScanScheduler scanScheduler, IAntivirusStatusInfo antivirusStatusInfo, Foundation.SystemNotifications.ISystemNotificationManager systemNotificationManager, IFileSystem fileSystem,
            Account.IAuthStateService authControlService)
        {
            Check.NotNull(scanScheduler, nameof(scanScheduler));
            Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));
            Check.NotNull(systemNotificationManager, nameof(systemNotificationManager));
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(authControlService, nameof(authControlService));

            _scanScheduler = scanScheduler;
            _antivirusStatusInfo = antivirusStatusInfo;
            _systemNotificationManager = systemNotificationManager;
            _fileSystem = fileSystem;
            _authControlService = authControlService;
            _filesToScan = new Foundation.Common.Reactive.ObservableSource<string>();
        }

        public void Initialize()
        {
            // Several paths arriving close together, for example from repeated launches, can reach
            // ScanFiles as one collection and become one scheduled scan.
            _disposables.Add(Foundation.Common.Reactive.ObservableExtensions.Subscribe(
                    Foundation.Common.Reactive.ObservableExtensions.BufferDebounce(_filesToScan, TimeSpan.FromSeconds(1d)),
                    ScanFiles
                )
            );
        }
        public void Dispose()
        {
            _disposables.Dispose();
        }

        public Task Handle(CommandLineSource source, RawCommandLine commandLine)
        {
            Check.NotNull(commandLine, nameof(commandLine));

            using (var enumerator = commandLine.Arguments.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    // The argument is upper-cased with the invariant culture before the
                    // comparison, and null arguments never match.
                    if (enumerator.Current?.ToUpperInvariant() != CommandLineOption.Scan) continue;
                    // This MoveNext consumes the argument after the option as the path, so that
                    // argument is never tested as an option itself. If the option is the last
                    // argument, nothing is pushed. A null argument after it is consumed and
                    // skipped.
                    if (enumerator.MoveNext() && enumerator.Current != null)
                    {
                        // Relative paths are resolved against the process's current directory by
                        // GetFullPath.
                        var fileName = _fileSystem.Path.GetFullPath(enumerator.Current);
                        _filesToScan.Push(fileName);
                    }
                }

            // All work after the push happens in the subscription, so Handle completes
            // synchronously.
            return Task.CompletedTask;
        }

        private void ScanFiles(System.Collections.Generic.IReadOnlyCollection<string> e)
        {
            // Проверяем доступность защиты - в случае платной подписки должна быть доступна всегда
            if (!_authControlService.AuthState.Subscription.IsPremium)
            {
                // Without a premium subscription the user sees a message, and the whole batch is
                // dropped without scheduling.
                SystemNotificationHelper.Show(_systemNotificationManager.CreateNotificationBuilder()
                    .AddText(Properties.Resources.PremiumMessage35));
                return;
            }
            // Уведомляем, если сканирование уже выполняется
            if (_antivirusStatusInfo.ScanState != default(AvOnDemandScanState))
            {
                // Any scan state other than the default shows a message, but execution continues
                // and the batch is still scheduled.
                SystemNotificationHelper.Show(_systemNotificationManager.CreateNotificationBuilder()
                    .AddText(Properties.Resources.PremiumMessage21));
            }
            // Выполняем сканирование
            _scanScheduler.Schedule(Suite.Common.Av.OnDemandScanType.Custom, e,
                Suite.Common.Av.AntivirusReason.SystemMenu, TimeSpan.Zero);
        }
    }
}
