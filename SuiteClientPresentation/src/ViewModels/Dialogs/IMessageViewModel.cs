/*
 * Pairs message text with an IHyperlinkHandler from the Markdown namespace.
 */
using Foundation.Sdk.Presentation.Markdown;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
    public interface IMessageViewModel : IViewModel
    {
        string Message { get; }

        IHyperlinkHandler HyperlinkHandler { get; }
    }
}
