/*
 * Read-only view of how the bootstrapper was launched, including its action, display and resume
 * settings, with access to its command-line arguments.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper;

public interface IBootstrapperCommand
{
	LaunchAction Action { get; }

	Display Display { get; }

	Restart Restart { get; }

	string LayoutDirectory { get; }

	ResumeType Resume { get; }

	nint SplashScreen { get; }

	RelationType Relation { get; }

	bool PassThrough { get; }

	string[] GetCommandLineArgs();
}
