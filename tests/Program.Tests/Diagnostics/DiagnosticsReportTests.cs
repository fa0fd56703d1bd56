using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Users;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Composition.SimpleInjector;
using Foundation.Diagnostics;
using Foundation.Diagnostics.Backup;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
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
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly ICompositionContainer _container;

        public DiagnosticsReportTests()
        {
            var logsFolder = Directory.CreateDirectory(Path.Combine(_dataFolder, "Logs", "Logs"));
            File.WriteAllText(Path.Combine(logsFolder.FullName, "service.log"), "service log");
            File.WriteAllText(Path.Combine(logsFolder.FullName, "client.log"), "client log");

            _container = new SimpleInjectorCompositor().Create("Diagnostics")
                .AddComponent(new DiagnosticsToolComponent(new RunOptions()))
                .AddComponent(CompositionComponent.Create(registrar =>
                {
                    registrar.RegisterInstance<IPathCatalog>(new DataFolderPathCatalog(_dataFolder), true);
                    registrar.RegisterInstance<IUserAccountProvider>(new NoUserAccounts(), true);
                    registrar.RegisterInstance<ICallerIdentity>(new AdministratorCaller(), true);
                }))
                .Build();
        }

        public void Dispose()
        {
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
        public async Task FailingGathererLeavesTheOtherGatherersOutputInTheReport()
        {
            var gatherers = _container.GetInstance<IPluginRegister<IFilesGatherer>>();
            var description = _container.GetInstance<IFactory<IDescriptionGatherer>>().CreateTransient();
            description.Description = "the scan stops at 40%";

            using (gatherers.Register(new FailingGatherer()))
            using (gatherers.Register(description))
            {
                var entries = await CollectReportAsync().ConfigureAwait(false);

                Assert.Contains(entries.Values, text => text.Contains("the scan stops at 40%"));
                Assert.Equal("service log", entries["service.log"]);
            }
        }

        /// <summary>
        /// Collects a report and reads its archive: each entry's name and text.
        /// </summary>
        private async Task<Dictionary<string, string>> CollectReportAsync()
        {
            var report = await _container.GetInstance<IAuraDiagnosticsService>().CollectAsync().ConfigureAwait(false);

            using var archive = new ZipArchive(File.OpenRead(report.FileInfo.FullName), ZipArchiveMode.Read);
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
                ApplicationCommonDataPath = ApplicationLocalDataPath = WriteRootCommonDataPath = ApplicationInstallationPath = folder;
            }

            public string ApplicationCommonDataPath { get; }

            public string ApplicationLocalDataPath { get; }

            public string WriteRootCommonDataPath { get; }

            public string ApplicationInstallationPath { get; }
        }

        /// <summary>
        /// Mono cannot read the Windows identity of the caller: an administrator runs the tool.
        /// </summary>
        private sealed class AdministratorCaller : ICallerIdentity
        {
            public string Id => "S-1-5-21-1000-1000-1000-500";

            public bool IsAdmin => true;
        }

        /// <summary>
        /// Mono has no WMI to list the machine's user accounts: there are none.
        /// </summary>
        private sealed class NoUserAccounts : IUserAccountProvider
        {
            public async IAsyncEnumerable<UserAccount> EnumerateUserAccounts([EnumeratorCancellation] CancellationToken cancellationToken)
            {
                await Task.CompletedTask.ConfigureAwait(false);
                yield break;
            }
        }

        private sealed class FailingGatherer : IFilesGatherer
        {
            public IAsyncEnumerable<FileGathererEntry> CollectAsync(IDiagnosticsBackup backup, CancellationToken token)
            {
                throw new IOException("The gatherer's source cannot be read.");
            }
        }
    }
}
