/*
 * Exposes the ErrorData that belongs to an error result.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper;

public interface IErrorResult
{
	ErrorData ErrorData { get; }
}
