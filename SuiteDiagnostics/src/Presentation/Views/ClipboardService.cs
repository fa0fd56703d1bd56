using System.Windows;
using Suite.Diagnostics.Presentation.Services;

namespace Suite.Diagnostics.Presentation.Views
{
	/// <summary>
	/// Puts text on the Windows clipboard; called from the UI thread.
	/// </summary>
	internal sealed class ClipboardService : IClipboardService
	{
		public void SetText(string text)
		{
			Clipboard.SetText(text);
		}
	}
}
