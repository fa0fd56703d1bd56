using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using MsiHost;
using Xunit;

namespace Program.Tests.SetupActions
{
    /// <summary>
    /// The engine's setup custom actions called as msiexec calls them: an installer session with
    /// the properties the action reads, and the entry point run through DTF's custom action proxy.
    /// </summary>
    public sealed class CustomActionTests : IDisposable
    {
        private const string Actions = "Calvotor.Sdk.Setup.Actions!Calvotor.Sdk.Setup.Actions.CustomActions.";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "setup-actions-" + Guid.NewGuid().ToString("N"));

        public CustomActionTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, recursive: true);
        }

        [Fact]
        public void CopyFileCopiesTheSourceToTheDestination()
        {
            var source = Path.Combine(_folder, "source.txt");
            var destination = Path.Combine(_folder, "copy.txt");
            File.WriteAllText(source, "engine file");
            var session = new InstallerSession();
            session.Properties["Source"] = source;
            session.Properties["Dest"] = destination;

            var result = session.RunCustomAction(Actions + "CopyFile");

            Assert.Equal(ActionResult.Success, result);
            Assert.Equal("engine file", File.ReadAllText(destination));
            // The session log names the action that runs.
            Assert.Contains(session.Log, line => line.EndsWith("CopyFileAction: End: Success", StringComparison.Ordinal));
        }

        [Fact]
        public void CopyFileOfAMissingSourceFails()
        {
            var destination = Path.Combine(_folder, "copy.txt");
            var session = new InstallerSession();
            session.Properties["Source"] = Path.Combine(_folder, "missing.txt");
            session.Properties["Dest"] = destination;

            Assert.Equal(ActionResult.Failure, session.RunCustomAction(Actions + "CopyFile"));
            Assert.False(File.Exists(destination));
        }

        [Fact]
        public void CheckIsServerOsAsksWindowsForTheEdition()
        {
            var session = new InstallerSession();

            var result = session.RunCustomAction(Actions + "CheckIsServerOs");

            // shlwapi's IsOS answers on Windows; elsewhere (Mono here) the library is missing and
            // the action fails without setting the property.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Assert.Equal(ActionResult.Success, result);
                Assert.Contains(session.Properties["IsServerOs"], new[] { "0", "1" });
            }
            else
            {
                Assert.Equal(ActionResult.Failure, result);
                Assert.False(session.Properties.ContainsKey("IsServerOs"));
                Assert.Contains(session.Log, line => line.Contains("System.DllNotFoundException: shlwapi.dll"));
            }
        }
    }
}
