/*
 * Handles the main window's closing and receives the CancelEventArgs, whose Cancel flag the
 * handler may set.
 */
using System.ComponentModel;

namespace Foundation.Sdk.Presentation.Window
{
	public interface IMainWindowClosingHandler
	{
		void HandleClosing(CancelEventArgs cancelEventArgs);
	}
}
