using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Composition.SimpleInjector;
using Foundation.Diagnostics;
using Foundation.Diagnostics.Backup;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Newtonsoft.Json.Linq;
using Suite.Diagnostics;
using Suite.Diagnostics.Gatherers;
using Suite.Diagnostics.Services;
using Xunit;

namespace Program.Tests.Diagnostics
{
    /// <summary>
    /// The diagnostics tool's report gathering, composed as the tool composes it, on a product data
    /// folder that the test makes.
    /// </summary>
    public sealed class DiagnosticsReportTests : IDisposable
    {
        /// <summary>
        /// A random folder per test instance, so tests never share files.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly ICompositionContainer _container;

        public DiagnosticsReportTests()
        {
            // The test expects the logs in the report under their bare file names.
            var logsFolder = Directory.CreateDirectory(Path.Combine(_dataFolder, "Logs", "Logs"));
            File.WriteAllText(Path.Combine(logsFolder.FullName, "service.log"), "service log");
            File.WriteAllText(Path.Combine(logsFolder.FullName, "client.log"), "client log");

            // The tool's own composition, with only the path catalog pointed at the test's folder.
            _container = new SimpleInjectorCompositor().Create("Diagnostics")
                .AddComponent(new DiagnosticsToolComponent(new RunOptions()))
                .AddComponent(CompositionComponent.Create(registrar =>
                    registrar.RegisterInstance<IPathCatalog>(new DataFolderPathCatalog(_dataFolder), true)))
                .Build();
        }

        public void Dispose()
        {
            // The container is disposed first, so that its services no longer hold files in the
            // folder that is deleted next.
            _container.Dispose();
            Directory.Delete(_dataFolder, true);
        }

        [Fact]
        public async Task ReportArchiveHoldsTheProductLogFiles()
        {
            var entries = await CollectReportAsync().ConfigureAwait(false);

            Assert.Equal("service log", entries["service.log"]);
            Assert.Equal("client log", entries["client.log"]);
        }

        [Fact]
        public async Task ReportArchiveHoldsTheAntivirusDriversLogFiles()
        {
            // The drivers' logs are read from machine-wide common application data, outside the
            // test's folder.
            var vendorFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velraren Software");
            // This is remembered so that the finally removes only what the test made: just the
            // file if the folder was already there, the whole folder otherwise.
            var vendorFolderExisted = Directory.Exists(vendorFolder);
            var driversLogFolder = Directory.CreateDirectory(Path.Combine(vendorFolder, "Velraren", "log", "av-drivers"));
            var driversLog = Path.Combine(driversLogFolder.FullName, "drivers-test.log");
            File.WriteAllText(driversLog, "drivers log");
            try
            {
                var entries = await CollectReportAsync().ConfigureAwait(false);

                // The entry is matched by how its name ends, because its folder inside the archive
                // is not fixed here.
                Assert.Contains(entries, entry => entry.Key.EndsWith("drivers-test.log", StringComparison.Ordinal) && entry.Value == "drivers log");
            }
            finally
            {
                if (vendorFolderExisted)
                    File.Delete(driversLog);
                else
                    Directory.Delete(vendorFolder, true);
            }
        }

        [Fact]
        public async Task FailingGathererLeavesTheOtherGatherersOutputInTheReport()
        {
            var gatherers = _container.GetInstance<IPluginRegister<IFilesGatherer>>();
            var description = _container.GetInstance<IFactory<IDescriptionGatherer>>().CreateTransient();
            description.Description = "the scan stops at 40%";

            // Disposing each registration takes the gatherer out again, so other tests' reports do
            // not get it.
            using (gatherers.Register(new FailingGatherer()))
            using (gatherers.Register(description))
            {
                var entries = await CollectReportAsync().ConfigureAwait(false);

                // The text must be in some entry. Which entry holds it is not checked.
                Assert.Contains(entries.Values, text => text.Contains("the scan stops at 40%"));
                // The failing gatherer's exception must not cost the logs their place in the
                // report.
                Assert.Equal("service log", entries["service.log"]);
            }
        }

        [Fact]
        public async Task BinaryListNamesEachFileWholeWhenTheInstallationPathEndsWithASeparator()
        {
            // This test has its own container, whose installation path ends with a separator.
            using var container = new SimpleInjectorCompositor().Create("Diagnostics")
                .AddComponent(new DiagnosticsToolComponent(new RunOptions()))
                .AddComponent(CompositionComponent.Create(registrar =>
                    registrar.RegisterInstance<IPathCatalog>(new DataFolderPathCatalog(_dataFolder + Path.DirectorySeparatorChar), true)))
                .Build();

            var report = await container.GetInstance<IAuraDiagnosticsService>().CollectAsync().ConfigureAwait(false);
            var binaries = ReadArchive(File.OpenRead(report.FileInfo.FullName)).Single(entry => entry.Key.EndsWith("BinaryInfo.txt", StringComparison.Ordinal)).Value;

            // Each line starts with the file's path relative to the installation folder, then " =
            // ". With the folder "/tmp/x/" the line starts "Logs/Logs/service.log = ".
            Assert.Contains(binaries.Split('\n'), line => line.StartsWith(Path.Combine("Logs", "Logs", "service.log") + " = ", StringComparison.Ordinal));
        }

        [Fact]
        public async Task HeadlessCrashSendReachesThePlatformBackendWithTheReport()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            // A free loopback port, for the backend server the tool is sent to.
            var backendUrl = new Uri("http://127.0.0.1:" + LoopbackPort.Free() + "/");
            using (new StandInServer("PlatformBackendServer.exe", "--port " + backendUrl.Port))
            {
                // The tool's start, as the diagnostics launcher runs it with the exception it saved
                // (1: a crash), in a process of its own: its addresses follow the setting it starts with.
                var exceptionFile = Path.Combine(_dataFolder, "exception.json");
                // The exception in the form the diagnostics launcher saves it.
                File.WriteAllText(exceptionFile, "{\"type\":\"System.InvalidOperationException\",\"message\":\"the scan stopped\",\"frames\":[],\"innerExceptions\":[]}");
                var start = new ProcessStartInfo("mono", Path.Combine(folder, "DaldaTro.Diagnostics.exe") + " 1 " + exceptionFile) { UseShellExecute = false, WorkingDirectory = folder };
                start.EnvironmentVariables["PlatformBackendUrl"] = backendUrl.ToString();
                var temp = Directory.CreateDirectory(Path.Combine(_dataFolder, "temp")).FullName;
                // TMPDIR points the tool's temporary folder into the test folder, so the check
                // below can see what it leaves and Dispose removes it.
                start.EnvironmentVariables["TMPDIR"] = temp;
                using (var tool = Process.Start(start))
                {
                    // This allows two minutes (120000 ms). A tool that hangs fails the test
                    // instead of blocking it.
                    Assert.True(tool.WaitForExit(120000));
                    Assert.Equal(0, tool.ExitCode);
                }

                // The collection it sent does not stay in its temporary folder.
                Assert.Empty(Directory.GetFiles(temp, "Compressed.zip", SearchOption.AllDirectories));

                using var http = new HttpClient();
                var reports = JArray.Parse(await http.GetStringAsync(new Uri(backendUrl, "test/received?path=/api/")).ConfigureAwait(false));
                // Exactly one report must have reached the backend.
                var items = Assert.Single(reports)["body"]!["items"]!;
                var thrown = items.Single(item => (string?)item["type"] == "event")["payload"]!["exception"]!.Single();
                Assert.Equal("System.InvalidOperationException", (string?)thrown["type"]);
                Assert.Equal("the scan stopped", (string?)thrown["value"]);
                // The attachment is the report archive, base64-encoded.
                var attachment = Convert.FromBase64String((string)items.Single(item => (string?)item["type"] == "attachment")["payload"]!);
                Assert.NotEmpty(ReadArchive(new MemoryStream(attachment)));
            }
        }

        /// <summary>
        /// Collects a report and reads its archive.
        /// </summary>
        private async Task<Dictionary<string, string>> CollectReportAsync()
        {
            var report = await _container.GetInstance<IAuraDiagnosticsService>().CollectAsync().ConfigureAwait(false);
            return ReadArchive(File.OpenRead(report.FileInfo.FullName));
        }

        /// <summary>
        /// Each entry's name and text.
        /// </summary>
        private static Dictionary<string, string> ReadArchive(Stream stream)
        {
            using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
            // Entries of length 0, such as folder entries or empty files, are left out. Two
            // entries with the same name make ToDictionary throw.
            return archive.Entries
                .Where(entry => entry.Length > 0)
                .ToDictionary(entry => entry.FullName, entry =>
                {
                    using var reader = new StreamReader(entry.Open());
                    return reader.ReadToEnd();
                });
        }

        private sealed class RunOptions : IRunOptions
        {
            public bool FullMode => true;
        }

        /// <summary>
        /// The product's data folders, all in the test's folder.
        /// </summary>
        private sealed class DataFolderPathCatalog : IPathCatalog
        {
            public DataFolderPathCatalog(string folder)
            {
                // All four paths are the same folder, so the installation folder is also the data
                // folder and its files appear in the binary list.
                ApplicationCommonDataPath = ApplicationLocalDataPath = WriteRootCommonDataPath = ApplicationInstallationPath = folder;
            }

            public string ApplicationCommonDataPath { get; }

            public string ApplicationLocalDataPath { get; }

            public string WriteRootCommonDataPath { get; }

            public string ApplicationInstallationPath { get; }
        }

        private sealed class FailingGatherer : IFilesGatherer
        {
            public IAsyncEnumerable<FileGathererEntry> CollectAsync(IDiagnosticsBackup backup, CancellationToken token)
            {
                // This throws when CollectAsync is called, not while the result is enumerated.
                throw new IOException("The gatherer's source cannot be read.");
            }
        }
    }
}
