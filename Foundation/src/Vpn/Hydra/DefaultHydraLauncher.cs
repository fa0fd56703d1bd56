/*
 * Starts the Hydra executable as a hidden child process and returns the stop event, the process
 * and the path together in a MelraDorConnectParameters. The path comes from the path provider and
 * must name an existing file, or a FileNotFoundException is thrown. A named manual-reset event is
 * created before the process starts, and its name is put into the arguments so that both sides can
 * refer to it. On success, the returned object keeps the event handle and the process. On any
 * failure, both are disposed before the exception is rethrown.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Interop;
using Foundation.Common.Threading;
using Foundation.ExtProc.Hydra;
using NLog;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// Provides a service to launch a Hydra partner process.
    /// </summary>
    [SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Logging shouldn't be localized")]
    internal sealed class DefaultHydraLauncher : HydraLauncherBase
    {
        #region Fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly HydraExecutablePathProvider _pathProvider;

        #endregion Fields

        #region Constructors

        public DefaultHydraLauncher(HydraExecutablePathProvider pathProvider, IHydraLogManager hydraLogManager) : base(hydraLogManager)
        {
            _pathProvider = Check.NotNull(pathProvider, nameof(pathProvider));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Asked from the path provider on every read; the value is not cached.
        /// </summary>
        public override string IsolatedStoragePath => _pathProvider.BuildIsolatedStoragePath();

        #endregion Properties

        #region Methods

        public override async Task<MelraDorConnectParameters> Launch()
        {
            Logger.Trace("Start launch");

            string hydraExecutablePath = _pathProvider.GetExecutablePath();

            // An empty or whitespace-only path gets its own message, so it can be told apart from
            // a path that does not exist.
            if (string.IsNullOrWhiteSpace(hydraExecutablePath))
            {
                throw new FileNotFoundException(message: "Hydra executable could not be located!", fileName: hydraExecutablePath);
            }

            if (!File.Exists(hydraExecutablePath))
            {
                throw new FileNotFoundException(message: "Hydra executable not found!", fileName: hydraExecutablePath);
            }

            if (File.GetAttributes(hydraExecutablePath).HasFlags(FileAttributes.Directory))
            {
                throw new FileNotFoundException(message: "Hydra executable path denotes a directory!", fileName: hydraExecutablePath);
            }

            // Unless DisableSwitchToMTA is set, the method awaits ContextEx.SwitchToThreadPool
            // before creating the event and starting the process.
            if (!DisableSwitchToMTA)
            {
                await ContextEx.SwitchToThreadPool(false);
            }

            string stopEventName = CreateRandomEventName();
            // The event starts unsignaled, and with manual reset it stays signaled once set. The
            // createdNew flag is discarded, so if an event with this name already exists, it is
            // opened rather than treated as an error.
            EventWaitHandle stopEventHandle = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset, name: stopEventName, createdNew: out bool _);
            try
            {
                // BuildArguments receives the event name, which is how the launched process learns
                // which event to watch.
                string arguments = BuildArguments(stopEventName);

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = hydraExecutablePath,
                    Arguments = arguments,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                Logger.Debug(CultureInfo.InvariantCulture, message: "Starting Hydra from path '{0}' with parameters '{1}'", hydraExecutablePath, arguments);
                // Process.Start can return null, so the result is checked before it is used.
                Process hydraProcess = Process.Start(startInfo);
                try
                {
                    if (hydraProcess == null)
                    {
                        Logger.Error("Hydra process could not be started!");

                        throw new ExtProcException(message: "Hydra process could not be started!");
                    }

                    // On this path neither the process nor the event handle is disposed, because
                    // the returned object now holds them.
                    return new MelraDorConnectParameters(stopEventName, stopEventHandle, hydraProcess, hydraExecutablePath);
                }
                catch
                {
                    // The null-conditional is needed because this catch also runs for the
                    // exception thrown when hydraProcess is null.
                    hydraProcess?.Dispose();
                    throw;
                }
            }
            catch
            {
                // This catch also sees exceptions rethrown by the inner catch, so the event handle
                // is released on every failure after it was created.
                stopEventHandle.Dispose();
                throw;
            }
        }

        #endregion Methods
    }
}
