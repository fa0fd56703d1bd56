/*
 * Writable header settings: the title, hidden, overlay and contrast flags, logo and back
 * visibility, and the back command. DefaultBackCommand has no setter, so a caller can set
 * BackCommand back to it but cannot replace the default through this interface.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels.Header
{
    public interface IHeaderControls
    {
        string Title { get; set; }

        bool IsHidden { get; set; }

        bool IsOverlay { get; set; }

        bool IsContrast { get; set; }

        bool IsLogoVisible { get; set; }

        bool IsBackVisible { get; set; }

        IPresentationCommand BackCommand { get; set; }

        IPresentationCommand DefaultBackCommand { get; }
    }
}
