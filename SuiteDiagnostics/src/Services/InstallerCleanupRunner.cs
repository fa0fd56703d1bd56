/*
 * Starts the cleanup executable that sits in the same folder as the running assembly, and blocks
 * the caller until that process exits.
 */
namespace Suite.Diagnostics.Services
{
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;

	internal sealed class InstallerCleanupRunner : IInstallerCleanupRunner
	{
		public void Run()
		{
			var cleanupFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Suite.Installer.Cleanup.exe");
			using(var cleanupProcess = Process.Start(cleanupFilePath))
			{
				cleanupProcess.WaitForExit();
			}
		}
	}
}
