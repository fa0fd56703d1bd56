/*
 * Read-only menu state: menu, back and logo visibility and the back command mirror the writable
 * IMenuControls members. It also holds support, help center and about commands, an observable
 * collection of buttons, user info, a SuitePartner and an update view model.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels.Update;
using Suite.Common.Account;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public interface IMenuViewModel : IViewModel
    {
        bool IsMenuVisible { get; }

        bool IsBackVisible { get; }

        bool IsLogoVisible { get; }

        IPresentationCommand BackCommand { get; }

        IPresentationCommand ContactSupportCommand { get; }

        IPresentationCommand HelpCenterCommand { get; }

        IPresentationCommand AboutPageCommand { get; }

        IObservableReadOnlyCollection<IMenuButtonViewModel> Buttons { get; }

        IUserInfo UserInfo { get; }

        SuitePartner Partner { get; }

        IUpdateViewModel Update { get; }
    }
}
