/*
 * Tests the installer bootstrapper. The first four cases run InstallerMachine to Finished and
 * check which startup stage was entered and which action was planned for each mix of detected
 * state and launch action. The remaining cases build single parts directly: the events folder
 * storage, the integrity warning dialog, closing the main window while processing, and an
 * application whose composition fails at start. The nested classes supply fixed products, plans,
 * progress and dialog answers, and RecordingContext captures what the failing start posts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Installer.Bootstrapper.Presentation.Window;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.Common.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;
using DialogButton = Foundation.Installer.Bootstrapper.Presentation.Dialogs.CustomDialogButtonParameters;

namespace Program.Tests.Installer
{
    public class InstallerStateMachineTests
    {
        [Fact]
        public async Task NotInstalledProductIsInstalled()
        {
            // With nothing installed and no related bundle, the test expects StartupNotPresent and
            // a single planned Install.
            var machine = new InstallerMachine(LaunchAction.Install, installed: false);

            Assert.Equal(InstallerStage.Finished, await machine.RunAsync());
            Assert.Contains(InstallerStage.StartupNotPresent, machine.Stages);
            Assert.Equal(new[] { LaunchAction.Install }, machine.PlannedActions);
            Assert.True(machine.Applied);
        }

        [Fact]
        public async Task OlderRelatedBundleIsUpgraded()
        {
            // The engine reports a 3.5.0 bundle as a major upgrade, and the test expects the run
            // to go through StartupUpgrade.
            var machine = new InstallerMachine(LaunchAction.Install, installed: false, relatedBundleVersion: new Version(3, 5, 0));

            Assert.Equal(InstallerStage.Finished, await machine.RunAsync());
            Assert.Contains(InstallerStage.StartupUpgrade, machine.Stages);
            Assert.Equal(new[] { LaunchAction.Install }, machine.PlannedActions);
        }

        [Fact]
        public async Task InstalledProductIsUninstalledWhenAsked()
        {
            // Installed plus Uninstall is expected to go through StartupPresent; TestEngine then
            // requests Absent for the package.
            var machine = new InstallerMachine(LaunchAction.Uninstall, installed: true);

            Assert.Equal(InstallerStage.Finished, await machine.RunAsync());
            Assert.Contains(InstallerStage.StartupPresent, machine.Stages);
            Assert.Equal(new[] { LaunchAction.Uninstall }, machine.PlannedActions);
        }

        [Fact]
        public async Task InstalledProductIsRepairedWhenAsked()
        {
            // Repair on an installed product is also expected to go through StartupPresent, with
            // Present requested.
            var machine = new InstallerMachine(LaunchAction.Repair, installed: true);

            Assert.Equal(InstallerStage.Finished, await machine.RunAsync());
            Assert.Contains(InstallerStage.StartupPresent, machine.Stages);
            Assert.Equal(new[] { LaunchAction.Repair }, machine.PlannedActions);
        }

        [Fact]
        public void EventsWithAListValueOrWithNoPayloadAreHandedOnFromTheEventsFolder()
        {
            // A folder unique to each run, deleted in finally even when an assertion fails.
            var folder = Path.Combine(Path.GetTempPath(), "events-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var consumed = new List<string>();
                using (var storage = new DirectoryEventsStorage(new EventsFolder(folder), new LazyLogger()))
                {
                    // One payload holds a single key with an array value and the other is null, so
                    // the expected counts are 1 and 0.
                    storage.Push("components_selected", new Dictionary<string, object> { ["components"] = new[] { "av", "vpn" } });
                    storage.Push("installer_started", null);
                    storage.ConsumeAll((name, payload) => consumed.Add(name + ":" + payload.Count));
                }

                // Sorted because the test does not depend on the order of consumption; the next
                // assertion expects ConsumeAll to have removed both event files.
                Assert.Equal(new[] { "components_selected:1", "installer_started:0" }, consumed.OrderBy(name => name));
                Assert.Empty(Directory.GetFiles(folder));
            }
            finally
            {
                Directory.Delete(folder, recursive: true);
            }
        }

        [Fact]
        public void FailedIntegrityCheckAsksTheUserAndNoStopsTheInstall()
        {
            // Every dialog is answered false, which stands for the user's no.
            var dialogs = new AnsweringDialogs(false);

            // The warning is expected to be shown exactly once and to return the user's false.
            Assert.False(new DefaultWellKnownDialogs(dialogs, new Product()).ShowIntegrityWarningDialog());
            Assert.Equal(1, dialogs.Shown);
        }

        [Fact]
        public void ClosingTheWindowWhileProcessingAsksBeforeCancellingTheSetup()
        {
            var stateInfo = new InstallerStateInfo();
            // The state is set to Processing before closing, because the test covers a close that
            // happens during processing.
            stateInfo.SetState(InstallerStage.Processing, null);
            var dialogs = new AnsweringDialogs(false);
            var progress = new Progress();
            var closing = new CancelEventArgs();

            // The test expects one confirmation dialog; because it is answered false, progress
            // must not be cancelled and closing.Cancel must be true.
            new MainWindowClosingHandler(dialogs, progress, stateInfo, new AutoCloseService(stateInfo, new ClosingMediator()), new Product(), new InstallPlan())
                .HandleClosing(closing);

            Assert.Equal(1, dialogs.Shown);
            Assert.False(progress.Cancelled);
            Assert.True(closing.Cancel);
        }

        [Fact]
        public void FailedRunQuitsWithMinusOneAndThrowsNothingFurther()
        {
            // Its RootComponents getter throws, so building the composition fails inside Run.
            var application = new FailingInstallerApplication();
            var engine = new InstallerMachine.TestEngine(application, false, null);
            // Same reflection as in InstallerMachine: Engine wraps the test engine through its
            // non-public constructor, and the non-public setters are invoked.
            typeof(BootstrapperApplication).GetProperty(nameof(BootstrapperApplication.Engine))!.GetSetMethod(true)!.Invoke(application,
                new[] { Activator.CreateInstance(typeof(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { engine }, null) });
            typeof(BootstrapperApplication).GetProperty(nameof(BootstrapperApplication.Command))!.GetSetMethod(true)!.Invoke(application, new object[] { new Command() });
            var context = new RecordingContext();
            // The previous context is restored in finally, before ExceptionManager.Teardown,
            // whether or not Start throws.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                // Start calls Run directly on the test thread, so anything posted runs
                // synchronously through RecordingContext.
                application.Start();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                ExceptionManager.Teardown();
            }

            // The failed run is expected to quit with -1 and to post nothing that throws.
            Assert.Equal(-1, engine.ExitCode);
            Assert.Empty(context.Thrown);
        }

        /// <summary>
        /// Counts calls to ShowDialog and always returns the answer given to its constructor.
        /// </summary>
        private sealed class AnsweringDialogs : IMessageDialogService
        {
            private readonly bool _answer;

            public AnsweringDialogs(bool answer) => _answer = answer;

            public int Shown { get; private set; }

            public bool ShowDialog(string title, string message, TrackingKey placement, DialogButton? defaultCommandParameters,
                DialogButton? cancelCommandParameters, bool showCancel, CancellationToken cancellationToken = default)
            {
                Shown++;
                return _answer;
            }
        }

        private sealed class Product : IProductInstance
        {
            public string DisplayName => "Product";

            public string CanonicalName => "Product";

            public string AlternativeCanonicalName => "product";

            public Version Version => new Version(1, 0);

            public int Release => 0;

            public string Tag => string.Empty;

            public string DeviceHash => string.Empty;

            public string HelpLink => string.Empty;
        }

        private sealed class Progress : IInstallationProgress
        {
            /// <summary>
            /// Empty accessors: subscribers are dropped and no progress is ever raised.
            /// </summary>
            public event EventHandler<InstallationProgressChangedEventArgs>? ProgressChanged
            {
                add { }
                remove { }
            }

            public bool Cancelled { get; private set; }

            /// <summary>
            /// Records the call so that the closing test can check that nothing was cancelled.
            /// </summary>
            public void Cancel() => Cancelled = true;
        }

        private sealed class InstallPlan : IPlanInfo
        {
            public PlanAction Action => PlanAction.Install;
        }

        /// <summary>
        /// Fails while its container is built, as a component that cannot be set up does.
        /// </summary>
        private sealed class FailingInstallerApplication : InstallerApplication
        {
            /// <summary>
            /// Exposes the protected Run so that the test can call it without a host.
            /// </summary>
            public void Start() => Run();

            protected override IEnumerable<ICompositionComponent> RootComponents => throw new InvalidOperationException("The component cannot be set up.");

            protected override IEnumerable<ICompositionComponent> HeadlessComponents => Array.Empty<ICompositionComponent>();

            protected override IEnumerable<ICompositionComponent> InteractiveComponents => Array.Empty<ICompositionComponent>();
        }

        /// <summary>
        /// Runs what is posted to it at once and keeps what that throws, which would otherwise end the process.
        /// </summary>
        private sealed class RecordingContext : SynchronizationContext
        {
            public List<Exception> Thrown { get; } = new List<Exception>();

            /// <summary>
            /// Runs the callback at once on the posting thread instead of queuing it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    // The exception is kept instead of rethrown, so the test can assert on it
                    // afterwards.
                    Thrown.Add(e);
                }
            }
        }

        private sealed class EventsFolder : IDirectoryEventsStorageOptions
        {
            public EventsFolder(string eventsPath) => EventsPath = eventsPath;

            public string EventsPath { get; }

            /// <summary>
            /// False, so the storage used in the events test is configured not to raise events.
            /// </summary>
            public bool RaiseEvents => false;
        }
    }
}
