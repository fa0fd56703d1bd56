/*
 * Builds the installer's state machine over a scripted engine so that a test can run it to its
 * end. The constructor gives a bootstrapper application an Engine that is made by reflection
 * around TestEngine, and a Command that carries the launch action. It then gives each state its
 * runner, wrapped by a decorate delegate when one is passed. A StateChanged handler records every
 * stage and completes a task on Finished or Error, and RunAsync starts the machine and waits for
 * that task. TestEngine answers Detect, Plan and Apply synchronously by raising the application's
 * callbacks, and records what it did for the test to read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Installer.Bootstrapper.Automaton.States;
using Foundation.Installer.Bootstrapper.Headless;
using Foundation.Installer.Common.Logging;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Program.Tests.Installer
{
    using Engine = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine;

    /// <summary>
    /// The installer's state machine as the headless composition joins it, over an engine that
    /// answers detection with one package and an optional related bundle, and completes plan and
    /// apply at once.
    /// </summary>
    internal sealed class InstallerMachine
    {
        /// <summary>
        /// Kept typed so that the Detected, Applied and PlannedActions properties can read what the
        /// engine recorded.
        /// </summary>
        private readonly TestEngine _engine;
        private readonly InstallerStateMachine _machine;
        /// <summary>
        /// One instance fills two of the machine's constructor parameters, and the handler attached
        /// to its StateChanged records the stages.
        /// </summary>
        private readonly InstallerStateInfo _stateInfo = new InstallerStateInfo();
        /// <summary>
        /// Set by the first Finished or Error stage; TrySetResult ignores any later terminal stage
        /// instead of throwing.
        /// </summary>
        private readonly TaskCompletionSource<InstallerStage> _end = new TaskCompletionSource<InstallerStage>();

        public InstallerMachine(
            LaunchAction action,
            bool installed,
            Version? relatedBundleVersion = null,
            Func<IInitializingInstallerStateRunner, InstallerErrorMediator, IInitializingInstallerStateRunner>? decorateInitializing = null,
            Func<IProcessingInstallerStateRunner, IDetectResult, InstallerErrorMediator, IProcessingInstallerStateRunner>? decorateProcessing = null)
        {
            var application = new TestApplication();
            _engine = new TestEngine(application, installed, relatedBundleVersion);
            // Engine is built through its non-public instance constructor, with _engine as the
            // only argument.
            var engine = (Engine)Activator.CreateInstance(typeof(Engine), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { _engine }, null);
            // Engine and Command have non-public setters on BootstrapperApplication, so
            // SetProperty reaches them through reflection.
            SetProperty(application, nameof(BootstrapperApplication.Engine), engine);
            // Held as object so that the field set on the next line lands on the same instance
            // that is then passed to the setter.
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(command, action);
            SetProperty(application, nameof(BootstrapperApplication.Command), command);

            ILogger logger = new LazyLogger();
            var bootstrapperCommand = new BootstrapperCommand(application);
            // Shared: the initializing runner gets detectState, and decorateProcessing receives it
            // as its IDetectResult.
            var detectState = new DetectState(application, logger, bootstrapperCommand);
            detectState.Initialize();
            // The same mediator goes to the processing runner, to both decorate delegates and to
            // the machine.
            Errors = new InstallerErrorMediator(logger);
            var planControl = new PlanControl(new PlanInfo(bootstrapperCommand), engine);
            var requests = new HeadlessInstallSequenceRequests(bootstrapperCommand);

            IInitializingInstallerStateRunner initializing = new InitializingInstallerStateRunner(engine, application, detectState);
            IProcessingInstallerStateRunner processing = new ProcessingInstallerStateRunner(engine, application, Errors);
            // The array holds one state per stage. A decorate delegate, when given, replaces the
            // default runner with what it returns, and a null return falls back to the default
            // through ??.
            var states = new InstallerState[]
            {
                new InitializingInstallerState(decorateInitializing?.Invoke(initializing, Errors) ?? initializing),
                new StartupNotPresentInstallerState(new StartupNotPresentInstallerStateRunner(planControl, application, requests)),
                new StartupPresentInstallerState(new StartupPresentInstallerStateRunner(planControl, application, requests)),
                new StartupUpgradeInstallerState(new StartupUpgradeInstallerStateRunner(planControl, application, requests)),
                new ProcessingInstallerState(decorateProcessing?.Invoke(processing, detectState, Errors) ?? processing),
                new FinishedInstallerState(),
                new ErrorInstallerState()
            };
            // No transition approvers are passed, so no transition is held back by an approver.
            _machine = new InstallerStateMachine(states, Array.Empty<IStateTransitionApprover>(), _stateInfo, _stateInfo, Errors, new TornetorUpdateMediator(logger), logger);
            // The handler is attached after Initialize, so any StateChanged raised during
            // Initialize is not in Stages.
            _machine.Initialize();
            _stateInfo.StateChanged += (_, e) =>
            {
                // Additions are made under a lock on the list itself.
                lock (Stages)
                {
                    Stages.Add(e.InstallerStage);
                }

                // Only these two stages end the run; every other stage is just recorded.
                if (e.InstallerStage is InstallerStage.Finished or InstallerStage.Error)
                {
                    _end.TrySetResult(e.InstallerStage);
                }
            };
        }

        public List<InstallerStage> Stages { get; } = new List<InstallerStage>();

        public InstallerErrorMediator Errors { get; }

        public IReadOnlyList<LaunchAction> PlannedActions => _engine.PlannedActions;

        public bool Detected => _engine.Detected;

        public bool Applied => _engine.Applied;

        /// <summary>
        /// Starts the machine and waits for Finished or Error.
        /// </summary>
        public async Task<InstallerStage> RunAsync()
        {
            // The end task races a 30-second delay; on timeout the message lists the stages
            // reached so far.
            _machine.Start();
            var ended = await Task.WhenAny(_end.Task, Task.Delay(TimeSpan.FromSeconds(30))).ConfigureAwait(false);
            if (ended != _end.Task)
            {
                throw new TimeoutException("The installer state machine did not finish: " + string.Join(", ", Stages));
            }

            // _end.Task has already completed here, so this await returns at once with the
            // terminal stage.
            var stage = await _end.Task.ConfigureAwait(false);
            _machine.Dispose();
            return stage;
        }

        /// <summary>
        /// GetSetMethod(true) also returns non-public setters; the ! operators assume that both the
        /// property and its setter exist.
        /// </summary>
        private static void SetProperty(BootstrapperApplication application, string name, object value) =>
            typeof(BootstrapperApplication).GetProperty(name)!.GetSetMethod(true)!.Invoke(application, new[] { value });

        /// <summary>
        /// Run is empty because the tests start the machine themselves; the application only
        /// carries Engine, Command and the callbacks the engine raises.
        /// </summary>
        private sealed class TestApplication : BootstrapperApplication
        {
            protected override void Run()
            {
            }
        }

        /// <summary>
        /// Answers each request at once, on the caller's thread, through the application's callbacks.
        /// </summary>
        internal sealed class TestEngine : IBootstrapperEngine
        {
            /// <summary>
            /// The single package id that Detect, Plan and Apply all report.
            /// </summary>
            private const string PackageId = "PackageId";
            private readonly IBootstrapperApplication _application;
            private readonly bool _installed;
            private readonly Version? _relatedBundleVersion;

            public TestEngine(IBootstrapperApplication application, bool installed, Version? relatedBundleVersion)
            {
                _application = application;
                _installed = installed;
                _relatedBundleVersion = relatedBundleVersion;
            }

            public List<LaunchAction> PlannedActions { get; } = new List<LaunchAction>();

            public bool Detected { get; private set; }

            public bool Applied { get; private set; }

            /// <summary>
            /// Reports detect begin with the installed flag and a count of one package. When a
            /// version is set, it then reports a related bundle as an upgrade, using the library's
            /// own version normalizing and packing. It then reports the package as Present or
            /// Absent and completes with status 0.
            /// </summary>
            public void Detect(IntPtr hwndParent)
            {
                Detected = true;
                _application.OnDetectBegin(_installed, 1);
                if (_relatedBundleVersion != null)
                {
                    _application.OnDetectRelatedBundle("{B6E8A2C1-0F4D-4E7A-9C3B-5D2E1F0A9B87}", RelationType.Upgrade, string.Empty, true,
                        Engine.VersionToLong(Engine.NormalizeVersion(_relatedBundleVersion)), RelatedOperation.MajorUpgrade);
                }

                _application.OnDetectPackageBegin(PackageId);
                _application.OnDetectPackageComplete(PackageId, 0, _installed ? PackageState.Present : PackageState.Absent);
                _application.OnDetectComplete(0);
            }

            /// <summary>
            /// Records the action and requests Absent for Uninstall and Present for any other
            /// action; Repair, for example, plans Present.
            /// </summary>
            public void Plan(LaunchAction action)
            {
                PlannedActions.Add(action);
                _application.OnPlanBegin(1);
                var requested = action == LaunchAction.Uninstall ? RequestState.Absent : RequestState.Present;
                _application.OnPlanPackageBegin(PackageId, ref requested);
                _application.OnPlanComplete(0);
            }

            /// <summary>
            /// Executes the one package with result 0 and no restart, and then completes apply with
            /// status 0.
            /// </summary>
            public void Apply(IntPtr hwndParent)
            {
                Applied = true;
                _application.OnApplyBegin();
                _application.OnExecutePackageBegin(PackageId, true);
                _application.OnExecutePackageComplete(PackageId, 0, ApplyRestart.None, 0);
                _application.OnApplyComplete(0, ApplyRestart.None);
            }

            /// <summary>
            /// One package, matching the count that Detect reports.
            /// </summary>
            public void GetPackageCount(out int pcPackages) => pcPackages = 1;

            /// <summary>
            /// Every variable getter and string formatter returns this same fixed code, with a zero
            /// out value where there is one.
            /// </summary>
            public int GetVariableNumeric(string wzVariable, out long pllValue)
            {
                pllValue = 0;
                return unchecked((int)0x80070490);
            }

            public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue) => unchecked((int)0x80070490);

            public int GetVariableVersion(string wzVariable, out long pqwValue)
            {
                pqwValue = 0;
                return unchecked((int)0x80070490);
            }

            public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) => unchecked((int)0x80070490);

            public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => unchecked((int)0x80070490);

            /// <summary>
            /// Every condition evaluates to false.
            /// </summary>
            public void EvaluateCondition(string wzCondition, out bool pf) => pf = false;

            public void Log(LogLevel level, string wzMessage)
            {
            }

            /// <summary>
            /// Embedded error and progress calls answer 0.
            /// </summary>
            public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => pnResult = 0;

            public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => pnResult = 0;

            public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash)
            {
            }

            public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
            {
            }

            public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword)
            {
            }

            public void SetVariableNumeric(string wzVariable, long llValue)
            {
            }

            public void SetVariableString(string wzVariable, IntPtr wzValue)
            {
            }

            public void SetVariableVersion(string wzVariable, long qwValue)
            {
            }

            public void CloseSplashScreen()
            {
            }

            /// <summary>
            /// Elevation returns 0 without doing anything.
            /// </summary>
            public int Elevate(IntPtr hwndParent) => 0;

            /// <summary>
            /// Stays null until Quit is called; tests read it to see the exit code.
            /// </summary>
            public int? ExitCode { get; private set; }

            public void Quit(int dwExitCode)
            {
                ExitCode = dwExitCode;
            }

            public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout)
            {
            }
        }
    }
}
