/*
 * Raises progress changes and lets the caller cancel the installation.
 */
using System;

namespace Foundation.Installer.Bootstrapper;

public interface IInstallationProgress
{
	event EventHandler<InstallationProgressChangedEventArgs> ProgressChanged;

	void Cancel();
}
