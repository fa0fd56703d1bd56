/*
 * Update wall page data: header, hyperlink handler, action items, a back command, an IsBlocker
 * flag, and title, subtitle, description and footer text. IsBlocker is a separate member next to
 * BackCommand rather than a replacement for it.
 */
using Foundation.Sdk.Presentation.Markdown;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels.Header;
using System.Collections.Generic;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IUpdateWallViewModel : IViewModel
    {
        IHeaderViewModel Header { get; }

        IHyperlinkHandler HyperlinkHandler { get; }

        IEnumerable<IActionViewModel> Actions { get; }

        IPresentationCommand BackCommand { get; }

        bool IsBlocker { get; }

        string Title { get; }

        string Subtitle { get; }

        string Description { get; }

        string Footer { get; }
    }
}
