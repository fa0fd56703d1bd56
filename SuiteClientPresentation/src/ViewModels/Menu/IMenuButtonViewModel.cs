/*
 * A menu button: order, active, visible and enabled flags, normal and active icon keys,
 * description, group name, command, an attention flag and a tooltip for the disabled state.
 * SubButtons holds children of the same type, so buttons can nest, and SetGroupOwner links a
 * button to another button as its owner.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public interface IMenuButtonViewModel : IViewModel
    {
        int Order { get; }

        bool IsActive { get; }

        bool IsVisible { get; }

        bool IsEnabled { get; }

        string IconKey { get; }

        string ActiveIconKey { get; }

        string Description { get; }

        string Group { get; }

        IPresentationCommand Command { get; }

        IObservableReadOnlyCollection<IMenuButtonViewModel> SubButtons { get; }

        bool RequiresAttention { get; }

        string DisabledTooltip { get; }

        void SetGroupOwner(IMenuButtonViewModel owner);
    }
}
