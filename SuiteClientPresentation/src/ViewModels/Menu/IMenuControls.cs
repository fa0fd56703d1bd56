/*
 * Writable menu settings: menu, back and logo visibility and the back command. DefaultBackCommand
 * has no setter, so BackCommand can be set back to it but the default cannot change through this
 * interface.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public interface IMenuControls
    {
        bool IsMenuVisible { get; set; }

        bool IsBackVisible { get; set; }

        bool IsLogoVisible { get; set; }

        IPresentationCommand BackCommand { get; set; }

        IPresentationCommand DefaultBackCommand { get; }
    }
}
