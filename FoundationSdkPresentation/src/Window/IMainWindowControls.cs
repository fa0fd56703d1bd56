/*
 * Commands for showing, hiding, minimizing, activating, toggling topmost and closing the main
 * window.
 */
namespace Foundation.Sdk.Presentation.Window
{
	public interface IMainWindowControls
	{
		void ToggleVisibility();

		void ToggleTopmost();

		void Minimize();

		void Show();

		void Hide();

		void ShowAndActivate();

		void ShowSafeAndActivate();

		void Close();
	}
}
