using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Suite.Installer.Cleanup;
using Suite.Installer.Cleanup.Operations;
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
            var folder = Path.Combine(Path.GetTempPath(), "cleanup-" + Guid.NewGuid().ToString("N"));
            var installation = Path.Combine(folder, "DaldaTroApp");
            Directory.CreateDirectory(Path.Combine(installation, "bin"));
            File.WriteAllText(Path.Combine(installation, "bin", "Suite.Client.exe"), "client");

            var states = new OperationStates();
            var failures = new List<string>();
            Action<ExceptionInfo> onReported = _ => failures.Add(states.Last);
            var workingFolder = Environment.CurrentDirectory;
            IOperation[] operations;
            ExceptionManager.AddExceptionHandler(onReported);
            try
            {
                Environment.CurrentDirectory = folder;
                // Composed as the cleanup's start composes it, without /bundle and /components.
                using var container = new SimpleInjectorCompositor()
                    .Create("Suite.Installer.Cleanup")
                    .AddComponent(new InstallationCleanupComponent(false, false))
                    .AddComponent(registrar => registrar.RegisterInstance<IOperationStateSetter>(states))
                    .Build();
                operations = container.GetAllInstances<IOperation>().ToArray();

                container.GetInstance<IInstallationCleanup>().CleanupInstallation();
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
                ExceptionManager.RemoveExceptionHandler(onReported);
                Directory.Delete(folder, recursive: true);
            }

            Assert.Equal(operations.Select(o => $"Executing operation {o.OperationName} ..."), states.All);
            Assert.False(Directory.Exists(installation));
            // Operations before the file deletion failed here (no service manager) and were
            // reported, and the run went on.
            var filesStep = Array.FindIndex(operations, o => o.OperationName == "DeleteSuiteFilesOperation");
            Assert.Contains(failures, state => states.All.IndexOf(state) < filesStep);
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
