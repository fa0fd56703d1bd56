using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Callbacks;
using Suite.Common.Av.Communication.Commands;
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

        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

        private readonly ServiceFixture _service;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _testFile;
        private readonly string _cleanFile;

        public AntivirusTests(ServiceFixture service)
        {
            _service = service;
            Directory.CreateDirectory(_folder);
            _testFile = Path.Combine(_folder, "eicar.com");
            _cleanFile = Path.Combine(_folder, "clean.txt");
            File.WriteAllText(_testFile, Eicar);
            File.WriteAllText(_cleanFile, "nothing to see here");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ScanOfAFolderReportsTheTestFileAndQuarantinesIt()
        {
            // As the client, which offers a scan once the service tells it the engine runs.
            await _service.Callbacks.WaitForAsync<AvStatusCallback>(x => x.EngineState == EngineState.Running, Timeout).ConfigureAwait(false);

            var completed = _service.Callbacks.WaitForAsync<ScanCallback>(x => x.Type == ScanCallbackType.Completed, Timeout);
            var quarantined = _service.Callbacks.WaitForAsync<QuarantineChangedCallback>(x => x.Items.Any(item => item.OriginalLocation == _testFile), Timeout);

            await _service.Service.ExecuteAsync(new StartScanCommand(OnDemandScanType.Custom, new[] { _folder }, AntivirusReason.UI)).ConfigureAwait(false);

            var scan = await completed.ConfigureAwait(false);
            Assert.Equal(new[] { _testFile }, scan.Threats.Select(x => x.OriginalLocation).ToArray());

            // The quarantine listing the service sends holds the test file, and not the clean one.
            var quarantine = await quarantined.ConfigureAwait(false);
            Assert.DoesNotContain(quarantine.Items, item => item.OriginalLocation == _cleanFile);
            Assert.False(File.Exists(_testFile));
            Assert.True(File.Exists(_cleanFile));
        }

        [Fact]
        public async Task WhitelistAddListsTheFolder()
        {
            var element = new WhitelistElement(_folder, WhitelistElementType.Folder);
            var listed = _service.Callbacks.WaitForAsync<WhitelistCallback>(x => x.Whitelist.Contains(element), Timeout);

            await _service.Service.ExecuteAsync(new WhitelistAddCommand(element)).ConfigureAwait(false);

            await listed.ConfigureAwait(false);

            await _service.Service.ExecuteAsync(new WhitelistRemoveCommand(element)).ConfigureAwait(false);
        }
    }
}
