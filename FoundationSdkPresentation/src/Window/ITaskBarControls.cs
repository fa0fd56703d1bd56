/*
 * Sets the taskbar progress indicator's state, percentage and description text in a single call.
 */
using Foundation.Common;

namespace Foundation.Sdk.Presentation.Window
{
	public interface ITaskBarControls
	{
		void SetProgress(TaskbarProgressState state, Percentage progress, string description);
	}
}
