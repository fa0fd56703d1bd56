/*
 * Shell composition: the header and menu view models, plus three IViewModel slots for page
 * content, toast and modal overlay. Each slot can hold any view model.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IShellViewModel : IViewModel
    {
        IHeaderViewModel Header { get; }

        IMenuViewModel Menu { get; }

        IViewModel Content { get; }

        IViewModel Toast { get; }

        IViewModel ModalOverlay { get; }
    }
}
