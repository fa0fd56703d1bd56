using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AvEngineSetup;
using Calvotor.Abstractions.Engine;
using Foundation.Common.Data.Persistence;
using Foundation.Rpc.Client;
using Program.Tests.ClientPlugins;
using Suite.Client.Av;
using Suite.Client.Av.Internal;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Tabs;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Av.Presentation.Workflows.Performance;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Queries;
using Suite.Common.Communication;
using Suite.Common.Communication.Callbacks;
using Xunit;

namespace Program.Tests.Service
{
    /// <summary>
    /// The antivirus jobs, sent to the running service through the client's RPC classes; the
    /// verdicts are the engine stand-in's.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public sealed class AntivirusTests : IDisposable
    {
        /// <summary>
        /// The standard antivirus test file's content.
        /// </summary>
        private const string Eicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";

        /// <summary>
        /// Covers the engine coming up and a full scan.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

        private readonly ServiceFixture _service;
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder and files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _testFile;
        private readonly string _cleanFile;

        public AntivirusTests(ServiceFixture service)
        {
            _service = service;
            Directory.CreateDirectory(_folder);
            _testFile = Path.Combine(_folder, "eicar.com");
            _cleanFile = Path.Combine(_folder, "clean.txt");
            // The engine quarantines this file, so it is gone after a scan unless its folder is
            // whitelisted.
            File.WriteAllText(_testFile, Eicar);
            File.WriteAllText(_cleanFile, "nothing to see here");
        }

        public void Dispose()
        {
            // Recursive delete, since the clean file and, when not quarantined, the test file are
            // still in the folder.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ScanOfAFolderReportsTheTestFileQuarantinesItAndListsItInTheThreatHistoryUntilDeleted()
        {
            // As the client, which offers a scan once the service tells it the engine runs.
            await _service.Callbacks.WaitForAsync<AvStatusCallback>(x => x.EngineState == EngineState.Running, Timeout).ConfigureAwait(false);
            // A history entry's delete finds its scan by the second the scan started in: this scan
            // starts in a later second than the custom scans of the tests before it.
            await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);

            // Both waiters subscribe on this call, before the first await in WaitForAsync, so
            // callbacks triggered by the command are caught.
            var completed = _service.Callbacks.WaitForAsync<ScanCallback>(x => x.Type == ScanCallbackType.Completed, Timeout);
            var quarantined = _service.Callbacks.WaitForAsync<QuarantineChangedCallback>(x => x.Items.Any(item => item.OriginalLocation == _testFile), Timeout);

            await _service.Service.ExecuteAsync(new StartScanCommand(OnDemandScanType.Custom, new[] { _folder }, AntivirusReason.UI)).ConfigureAwait(false);

            var scan = await completed.ConfigureAwait(false);
            // Exactly one threat: the clean file is not reported.
            Assert.Equal(new[] { _testFile }, scan.Threats.Select(x => x.OriginalLocation).ToArray());

            // The quarantine listing the service sends holds the test file, and not the clean one.
            var quarantine = await quarantined.ConfigureAwait(false);
            Assert.DoesNotContain(quarantine.Items, item => item.OriginalLocation == _cleanFile);
            Assert.False(File.Exists(_testFile));
            Assert.True(File.Exists(_cleanFile));

            // The threat history names the threat the engine found, at the file's path.
            var history = await _service.Service.RequestAsync<ThreatsHistoryResponse>(new ThreatsHistoryQuery()).ConfigureAwait(false);
            Assert.Contains(history.ThreatHistoryInfo, x => x.Path == _testFile && x.Name == "Eicar-Test-Signature");

            // Deleting those entries takes them out of the history.
            await _service.Service.ExecuteAsync(new ThreatHistoryDeleteCommand(history.ThreatHistoryInfo.Where(x => x.Path == _testFile).ToArray())).ConfigureAwait(false);
            history = await _service.Service.RequestAsync<ThreatsHistoryResponse>(new ThreatsHistoryQuery()).ConfigureAwait(false);
            Assert.DoesNotContain(history.ThreatHistoryInfo, x => x.Path == _testFile);
        }

        [Fact]
        public async Task QuickScanFromTheScanPageReportsTheTestFileInTheServiceTemporaryFolder()
        {
            // Written into the service's TMPDIR, which the quick scan covers. The fixture deletes
            // that folder.
            var dropped = Path.Combine(_service.TempFolder, "dropped.com");
            File.WriteAllText(dropped, Eicar);
            await _service.Callbacks.WaitForAsync<AvStatusCallback>(x => x.EngineState == EngineState.Running, Timeout).ConfigureAwait(false);

            // The client's quick scan page in its antivirus screen, over the client's scan controls.
            using var scanControls = new ScanControls(_service.Service, _service.Callbacks);
            // The settings are kept in memory and never persisted.
            var settings = new ScanSettings(new MemoryDataContainer(), _service.Service, new NoInvalidationActions());
            using var status = new AntivirusStatusInfo(_service.Callbacks);
            // A premium auth state and a scheduler that runs on the calling thread.
            var workflow = new AntivirusWorkflow(new RegionStandIn(), new AuthStateStandIn(isPremium: true), scanControls, settings, status, new CallingThreadScheduler());
            await workflow.RunAsync().ConfigureAwait(false);
            var completed = new TaskCompletionSource<CompletedScanEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Attached after RunAsync but before the scan starts.
            scanControls.Completed += (_, e) => completed.TrySetResult(e);
            var threats = _service.Callbacks.WaitForAsync<CurrentScanThreatsCallback>(x => x.QuarantinedThreats.Any(item => item.OriginalLocation == dropped), Timeout);

            new QuickScanViewModel(workflow, settings, new NoScanReportPreviews(), null).StartScanCommand.Execute(null);

            // A scan that never completes fails this assert after the timeout instead of hanging
            // the test.
            Assert.Same(completed.Task, await Task.WhenAny(completed.Task, Task.Delay(Timeout)).ConfigureAwait(false));
            Assert.Equal(new[] { dropped }, (await completed.Task.ConfigureAwait(false)).Threats.Select(x => x.OriginalLocation).ToArray());

            // The current scan's threats, which the scan report shows, hold the quarantined file.
            Assert.Equal(new[] { dropped }, (await threats.ConfigureAwait(false)).QuarantinedThreats.Select(x => x.OriginalLocation).ToArray());
        }

        [Fact]
        public async Task AfterScanSettingsReadBackAsSet()
        {
            // The asserts below show that the first argument sets ShutdownAfterScan.
            await _service.Service.ExecuteAsync(new UpdateAvSettingsCommand(true, false, false, false)).ConfigureAwait(false);
            try
            {
                var settings = await _service.Service.RequestAsync<AvSettingsResponse>(new AvSettingsQuery()).ConfigureAwait(false);
                Assert.True(settings.ShutdownAfterScan);
                Assert.False(settings.ShutdownAfterScheduleScan);
            }
            finally
            {
                // Puts all four back to false, so later tests on the shared service do not run
                // with the setting on.
                await _service.Service.ExecuteAsync(new UpdateAvSettingsCommand(false, false, false, false)).ConfigureAwait(false);
            }
        }

        [Fact]
        public async Task EngineInfoGivesTheInstalledEngineVersionsUpToDate()
        {
            var info = await _service.Callbacks.WaitForAsync<AvEngineInfoCallback>(x => x.IsUpToDate && x.Details.Contains(new EngineInfoDetailsItem("ProductVersion", EngineSetup.Engine.Version)), Timeout).ConfigureAwait(false);

            Assert.Contains(new EngineInfoDetailsItem("VirusVersion", EngineSetup.SignaturesVersion), info.Details);
        }

        [Fact]
        public async Task WhitelistAddListsTheFolderAndAScanOfItLeavesTheTestFile()
        {
            await _service.Callbacks.WaitForAsync<AvStatusCallback>(x => x.EngineState == EngineState.Running, Timeout).ConfigureAwait(false);
            var element = new WhitelistElement(_folder, WhitelistElementType.Folder);
            // Subscribed before the add, so the resulting whitelist callback is caught.
            var listed = _service.Callbacks.WaitForAsync<WhitelistCallback>(x => x.Whitelist.Contains(element), Timeout);
            await _service.Service.ExecuteAsync(new WhitelistAddCommand(element)).ConfigureAwait(false);
            try
            {
                // The scan starts only once the service reports the folder as listed.
                await listed.ConfigureAwait(false);
                var completed = _service.Callbacks.WaitForAsync<ScanCallback>(x => x.Type == ScanCallbackType.Completed, Timeout);

                await _service.Service.ExecuteAsync(new StartScanCommand(OnDemandScanType.Custom, new[] { _folder }, AntivirusReason.UI)).ConfigureAwait(false);

                Assert.Empty((await completed.ConfigureAwait(false)).Threats);
                // The whitelisted file is left in place, not quarantined.
                Assert.True(File.Exists(_testFile));
            }
            finally
            {
                // Removes the entry even if the test failed, because the service is shared.
                await _service.Service.ExecuteAsync(new WhitelistRemoveCommand(element)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The quick scan page's report preview is not shown here.
        /// </summary>
        private sealed class NoScanReportPreviews : IScanReportPreviewViewModelFactory
        {
            /// <summary>
            /// Returning null means no preview is made.
            /// </summary>
            public IScanReportPreviewViewModel Create(IPerformanceWorkflow performanceWorkflow) => null;
        }
    }

    /// <summary>
    /// The service's stop, on a service of its own.
    /// </summary>
    [Collection(ServiceStopCollection.Name)]
    public sealed class AntivirusStopTests
    {
        private readonly ServiceFixture _service;

        public AntivirusStopTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public async Task ServiceStopsCleanlyAfterATemporaryUsbWhitelist()
        {
            await _service.Callbacks.WaitForAsync<AvStatusCallback>(x => x.EngineState == EngineState.Running, TimeSpan.FromMinutes(2)).ConfigureAwait(false);
            // The temporary USB whitelist is set first, so the stop has to unload with it in
            // place.
            await _service.Service.ExecuteAsync(new UpdateTemporaryUsbWhitelistCommand(new ObservableCollection<USBElements> { new USBElements(@"E:\", "TEST-SERIAL") })).ConfigureAwait(false);

            // Stop returns the service's exit code, and 0 means everything unloaded.
            Assert.Equal(0, _service.Stop());
        }
    }
}
