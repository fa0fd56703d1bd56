/*
 * Event whose arguments carry ErrorData wrapped in ValueEventArgs.
 */
using System;
using Foundation.Common;

namespace Foundation.Installer.Bootstrapper;

public interface INotifyInstallerError
{
	event EventHandler<ValueEventArgs<ErrorData>> Error;
}
