/*
 * Reports an installer error. The group and reason default to null.
 */
namespace Foundation.Installer.Bootstrapper;

public interface IErrorControls
{
	void ReportInstallerError(int errorCode, string errorDescription, string errorGroup = null, string errorReason = null);
}
