using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Suite.Installer.Cleanup;
using Suite.Installer.Cleanup.Operations;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.Cleanup
{
    /// <summary>
    /// Runs alone: the cleanup's Program Files paths are relative under Mono (the folder is
    /// unknown there), so the run moves the working folder to the fake installation.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class CleanupCollection
    {
        public const string Name = "Cleanup";
    }

    [Collection(CleanupCollection.Name)]
    public sealed class InstallationCleanupTests
    {
        [Fact]
        public void CleanupRemovesTheInstallationAndRunsEveryOperationPastFailures()
        {
            // A new folder per run, so files left by an earlier or aborted run never meet this
            // one.
            var folder = Path.Combine(Path.GetTempPath(), "cleanup-" + Guid.NewGuid().ToString("N"));
            var installation = Path.Combine(folder, "DaldaTroApp");
            Directory.CreateDirectory(Path.Combine(installation, "bin"));
            File.WriteAllText(Path.Combine(installation, "bin", "Suite.Client.exe"), "client");

            var states = new OperationStates();
            var failures = new List<string>();
            // Each reported exception is tagged with the state last set, that is, the operation
            // that was running when it failed.
            Action<ExceptionInfo> onReported = _ => failures.Add(states.Last);
            // These are process-wide, which is why the collection runs alone; the finally block
            // puts them back.
            var workingFolder = Environment.CurrentDirectory;
            var backendSetting = Environment.GetEnvironmentVariable("PlatformBackendUrl");
            IOperation[] operations;
            // Added before the try so that the finally block always has a handler to remove.
            ExceptionManager.AddExceptionHandler(onReported);
            try
            {
                Environment.CurrentDirectory = folder;
                // Nothing answers at the error reports' address.
                Environment.SetEnvironmentVariable("PlatformBackendUrl", "http://127.0.0.1:" + LoopbackPort.Free() + "/");
                // Composed as the cleanup's start composes it, without /bundle and /components.
                using var container = new SimpleInjectorCompositor()
                    .Create("Suite.Installer.Cleanup")
                    .AddComponent(new InstallationCleanupComponent(false, false))
                    .AddComponent(registrar => registrar.RegisterInstance<IOperationStateSetter>(states))
                    .Build();
                // Taken before the run: the states must come in this order, one per operation.
                operations = container.GetAllInstances<IOperation>().ToArray();

                container.GetInstance<IInstallationCleanup>().CleanupInstallation();
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
                Environment.SetEnvironmentVariable("PlatformBackendUrl", backendSetting);
                ExceptionManager.RemoveExceptionHandler(onReported);
                // Runs after the working folder is restored, since Windows will not delete a
                // process's current folder.
                Directory.Delete(folder, recursive: true);
            }

            // Every operation set its state exactly once and in order, so a failing one did not
            // stop those after it.
            Assert.Equal(operations.Select(o => $"Executing operation {o.OperationName} ..."), states.All);
            Assert.False(Directory.Exists(installation));
            // Operations before the file deletion failed here (no service manager) and were
            // reported, and the run went on.
            var filesStep = Array.FindIndex(operations, o => o.OperationName == "DeleteSuiteFilesOperation");
            // Reached only if at least one report came while an operation before the file deletion
            // was running.
            Assert.Contains(failures, state => states.All.IndexOf(state) < filesStep);
        }

        [Fact]
        public void CleanupFromItsStartReportsItsErrorsToThePlatformBackend()
        {
            // The cleanup executable is expected next to the test assembly.
            var binFolder = AppDomain.CurrentDomain.BaseDirectory;
            var folder = Path.Combine(Path.GetTempPath(), "cleanup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "DaldaTroApp", "bin"));
            var backendUrl = new Uri("http://127.0.0.1:" + LoopbackPort.Free() + "/");
            // Disposed last, after the assertions have read what it received.
            using var backend = new StandInServer("PlatformBackendServer.exe", "--port " + backendUrl.Port);
            try
            {
                // Run as its own process, in the temporary folder, so its relative Program Files
                // paths resolve there.
                var start = new ProcessStartInfo("mono", Path.Combine(binFolder, "Suite.Installer.Cleanup.exe") + " /components")
                {
                    UseShellExecute = false,
                    WorkingDirectory = folder
                };
                start.EnvironmentVariables["PlatformBackendUrl"] = backendUrl.ToString();
                using (var cleanup = Process.Start(start))
                {
                    // Two minutes at most. An exit code other than 0 means the errors stopped the
                    // run.
                    Assert.True(cleanup.WaitForExit(120000));
                    Assert.Equal(0, cleanup.ExitCode);
                }

                Assert.False(Directory.Exists(Path.Combine(folder, "DaldaTroApp")));
                using var http = new HttpClient();
                var posted = JArray.Parse(http.GetStringAsync(new Uri(backendUrl, "test/received?path=/cws/")).GetAwaiter().GetResult());
                var errors = posted.SelectMany(post => post["body"]!).Where(record => (string?)record["eventname"] == "app_error").ToArray();
                Assert.NotEmpty(errors);
                Assert.All(errors, error => Assert.False(string.IsNullOrEmpty((string?)error["properties"]!["type"])));
            }
            finally
            {
                Directory.Delete(folder, recursive: true);
            }
        }

        private sealed class OperationStates : IOperationStateSetter
        {
            public List<string> All { get; } = new List<string>();

            public string Last => All.LastOrDefault();

            public void SetState(string state)
            {
                All.Add(state);
            }
        }
    }
}
