namespace Suite.Client.Presentation;

/// <summary>
/// The keys the client's screens report to usage tracking: the placements (pages and dialogs) and
/// the actions taken on them.
/// </summary>
public static class TrackingKeys
{
    /// <summary>
    /// These strings are what usage tracking receives; a constant's name can change freely, but its
    /// value changes what is reported.
    /// </summary>
    public const string LoginButton = "login_button";
    public const string LoginDialog = "login_dialog";
    /// <summary>
    /// Same value as CommandTracking.ActionSignOut.
    /// </summary>
    public const string SignOut = "sign_out";
    public const string SignOutConfirm = "sign_out_confirm";
    public const string SignOutCancel = "sign_out_cancel";
    public const string AutoUpdateDisable = "auto_update_disable";
    public const string AutoUpdateDisableConfirm = "auto_update_disable_confirm";
    public const string AutoUpdateDisableCancel = "auto_update_disable_cancel";
    public const string DiagnosticsToolFailed = "diagnostics_tool_failed";
    /// <summary>
    /// The values drop the SuiteClient prefix of these names.
    /// </summary>
    public const string SuiteClientHomeProfileSignOutDialog = "home_profile_sign_out_dialog";
    public const string SuiteClientHomeProfileSignOutDismissDialog = "home_profile_sign_out_dismiss_dialog";
    public const string SuiteClientHomeProfileDeleteAccountDialog = "home_profile_delete_account_dialog";
    public const string SuiteClientHomeProfileDeleteAccountDismissDialog = "home_profile_delete_account_dismiss_dialog";
    public const string SuiteClientHomeProfileDeleteAccountSucceedDialog = "home_profile_delete_account_succeed_dialog";
    public const string SuiteClientHomeProfileDeleteAccountFailedDialog = "home_profile_delete_account_failed_dialog";
    public const string IdentityActivationError = "identity_activation_error";
    public const string VerifyCode = "verify_code";
    /// <summary>
    /// The three deep-link values are not the lower-cased names: this one drops _MODAL_DISPLAYED.
    /// DeepLinkHandlerService uses it for both of its account dialogs.
    /// </summary>
    public const string DEEP_LINK_CHANGE_ACCOUNT_WARNING_MODAL_DISPLAYED = "deep_link_change_account_warning";
    /// <summary>
    /// Drops _DISPLAYED; reported by the confirm button of both deep-link dialogs.
    /// </summary>
    public const string DEEP_LINK_CHANGE_ACCOUNT_CONFIRMATION_DISPLAYED = "deep_link_change_account_confirmation";
    /// <summary>
    /// Reported by the cancel button of the deep-link sign-out dialog.
    /// </summary>
    public const string DEEP_LINK_CHANGE_ACCOUNT_CANCEL = "deep_link_change_account_cancel";

    public static class PageViewTracking
    {
        /// <summary>
        /// Page values repeat elsewhere: forgot_password in CommandTracking, dashboard and the
        /// other section names in NavigationCommandTracking, update_wall in DialogTracking. Equal
        /// strings are indistinguishable as values.
        /// </summary>
        public const string Splash = "splash";
        public const string Login = "login";
        public const string ForgotPassword = "forgot_password";
        public const string VerificationCode = "verification_code";
        public const string EmailConfirmed = "email_confirmed";
        public const string PrivacyPolicy = "privacy_policy";
        public const string Dashboard = "dashboard";
        public const string Identity = "identity";
        public const string Privacy = "privacy";
        public const string Profile = "profile";
        public const string About = "about";
        public const string Settings = "settings";
        public const string UpdateWall = "update_wall";
    }

    public static class CommandTracking
    {
        public const string Action = "action";
        public const string ActionExternal = "external";
        public const string ActionSignIn = "sign_in";
        public const string ActionSignOut = "sign_out";
        public const string ActionForgotPassword = "forgot_password";
        public const string ActionCreateAccount = "create_account";
        public const string ActionSendResetLink = "send_reset_link";
        public const string ActionResendLink = "resend_link";
        public const string ActionOpenDashboard = "open_dashboard";
    }

    public static class NavigationCommandTracking
    {
        public const string ActionBack = "back";
        public const string ActionDashboard = "dashboard";
        public const string ActionIdentity = "identity";
        public const string ActionProfile = "profile";
        public const string ActionSettings = "settings";
        public const string ActionPrivacy = "privacy";
    }

    public static class WindowCommandTracking
    {
        public const string ActionMinimize = "minimize";
        public const string ActionHide = "hide";
    }

    public static class HelpTracking
    {
        public const string Action = "help";
    }

    public static class SettingTracking
    {
        public const string RunOnWindowsLaunch = "run_on_windows_launch";
        public const string StartMinimized = "start_minimized";
        public const string ShowNotifications = "show_notifications";
        public const string AutoUpdateEnabled = "auto_update_enabled";
    }

    public static class DialogTracking
    {
        public const string DialogUpdateWall = "update_wall";
        public const string DialogUpdateWallBlocker = "update_wall_blocker";
    }

    public static class TrayTracking
    {
        /// <summary>
        /// The quit placement and its action are separate keys: tray_quit names where, quit names
        /// what.
        /// </summary>
        public const string PlacementQuit = "tray_quit";
        public const string ActionQuit = "quit";
    }
}
