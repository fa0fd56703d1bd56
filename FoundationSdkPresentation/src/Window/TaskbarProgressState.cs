/*
 * The taskbar progress modes: none, indeterminate, normal, error or warning.
 */
namespace Foundation.Sdk.Presentation.Window
{
	public enum TaskbarProgressState
	{
		None,
		Indeterminate,
		Normal,
		Error,
		Warning
	}
}
