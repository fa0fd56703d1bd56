/*
 * An open-file dialog contract that exposes the chosen paths as a read-only collection, so it can
 * hold several files.
 */
using System.Collections.Generic;

namespace Foundation.Sdk.Presentation.Dialogs
{
	public interface IOpenFileDialog : IDialog
	{
		IReadOnlyCollection<string> SelectedPaths { get; }
	}
}
