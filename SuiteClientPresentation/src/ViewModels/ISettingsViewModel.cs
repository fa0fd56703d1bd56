/*
 * Settings page data: the app version, user info, four settable preference flags, commands for
 * manage, sign-out, legal pages and diagnostics, and an observable collection of toggle groups.
 * Only the four flags have setters, so a view can write those directly, and everything else is
 * read-only.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;
using System;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ISettingsViewModel : INavigationPageViewModel
    {
        System.Version Version { get; }

        IUserInfo UserInfo { get; }

        bool RunOnWindowsLaunch { get; set; }

        bool StartMinimized { get; set; }

        bool ShowNotifications { get; set; }

        bool AutoUpdateEnabled { get; set; }

        IPresentationCommand ManageCommand { get; }

        IPresentationCommand SignOutCommand { get; }

        IPresentationCommand PrivacyPolicyCommand { get; }

        IPresentationCommand TermsOfServiceCommand { get; }

        IPresentationCommand DiagnosticCommand { get; }

        IObservableReadOnlyCollection<ISettingsToggleViewModelGroup> ToggleGroups { get; }
    }
}
