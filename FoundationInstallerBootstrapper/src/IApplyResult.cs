/*
 * Result of an apply: a completion flag, a status code and the restart need.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper;

public interface IApplyResult
{
	bool IsCompleted { get; }

	int Status { get; }

	ApplyRestart RebootRequired { get; }
}
