/*
 * Declares the client's service contracts for account, sign-in, consent, debugging, launchers,
 * privacy policy, settings, startup commands, tracking, updates and versions, with no
 * implementation of its own. Several contracts pair a current value with a change event (auth
 * state, profile info, quirks info, dependent users), and others extend INotifyPropertyChanged so
 * their get-only values can be observed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Collections.Generic;
using Foundation.Common;
namespace Suite.Client.Account
{
    public interface IActivationService
    {
        /// <summary>
        /// Password defaults to null, so a caller can request activation with only an email.
        /// </summary>
        System.Threading.Tasks.Task<Suite.Common.Account.ActivationResult> ActivateAccount(string email, string password = null);
    }
    /// <summary>
    /// Extending IAuthStateService means anything that can sign in or out also exposes the current
    /// state and its change event. Code that only observes can depend on the narrower interface.
    /// </summary>
    public interface IAuthControlService : IAuthStateService
    {
        /// <summary>
        /// Passwords travel as SecureString here, while the confirmation code in ConfirmEmailAsync
        /// is a plain string.
        /// </summary>
        System.Threading.Tasks.Task SignInAsync(string email, System.Security.SecureString password);
        System.Threading.Tasks.Task SignOutAsync();
        System.Threading.Tasks.Task CheckCredentialsAsync(string email, System.Security.SecureString password);
        System.Threading.Tasks.Task ConfirmEmailAsync(string email, string code);
    }
    public interface IAuthStateService
    {
        /// <summary>
        /// Handlers receive AuthStateChangedData rather than the bare AuthState type that the
        /// property returns.
        /// </summary>
        event EventHandler<ValueEventArgs<Suite.Common.Account.AuthStateChangedData>> AuthStateChanged;
        Suite.Common.Account.AuthState AuthState { get; }
    }
    /// <summary>
    /// All three flags are get-only, so consumers can read availability and react to
    /// PropertyChanged but cannot set it through this contract.
    /// </summary>
    public interface ICohortDependantFeatures : INotifyPropertyChanged
    {
        bool IsTotalCleanerAvailable { get; }
        bool IsUltraVpnAvailable { get; }
        bool IsIdentityAvalable { get; }
    }
    public interface IDependentUsersService
    {
        /// <summary>
        /// Each notification carries the whole current collection together with the fusion flag.
        /// </summary>
        event EventHandler<ValueEventArgs<(IReadOnlyCollection<Suite.Common.Account.DependentUser> DependentUsers, bool IsFusion)>> DependentUsersChanged;
        System.Collections.Generic.IReadOnlyCollection<Suite.Common.Account.DependentUser> DependentUsers { get; }
        bool IsFusion { get; }
        /// <summary>
        /// The collection is read synchronously, but a single user's profile is fetched
        /// asynchronously by its id.
        /// </summary>
        System.Threading.Tasks.Task<Suite.Common.Account.DependentUserProfile> GetDependentUserProfile(string dependentUserId);
    }
    public interface IEliteDeviceHashService
    {
        System.Threading.Tasks.Task<string> GetDeviceHash();
    }
    public interface IEliteStatusService
    {
        System.Threading.Tasks.Task<Suite.Common.Account.EliteStatusInfo> GetEliteStatus();
        /// <summary>
        /// DeleteAccount returns the same EliteStatusInfo type as GetEliteStatus.
        /// </summary>
        System.Threading.Tasks.Task<Suite.Common.Account.EliteStatusInfo> DeleteAccount();
    }
    public interface IEmailValidationService
    {
        bool IsValidEmail(string email);
    }
    public interface IIdentityService
    {
        string IdentityLink { get; }
        /// <summary>
        /// State is settable from outside, while IdentityLink is get-only and changes only through
        /// SetIdentityUrl.
        /// </summary>
        Suite.Common.Account.IdentityState State { get; set; }
        void SetIdentityUrl(string link);
        System.Threading.Tasks.Task<Suite.Common.Account.IdentityStatus> IdentityEnroll(string firstName, string lastName, string email);
        System.Threading.Tasks.Task<Suite.Common.Account.IdentityStatus> IdentityStatus();
    }
    public interface IProfileInfoService
    {
        event EventHandler<ValueEventArgs<Suite.Common.Account.ProfileInfo>> ProfileInfoChanged;
        Suite.Common.Account.ProfileInfo ProfileInfo { get; }
    }
    public interface ITotalCleanerService
    {
        /// <summary>
        /// TotalCleanerState is settable, while IsActivated and ActivationKey are get-only.
        /// </summary>
        Suite.Common.Account.TotalCleanerState TotalCleanerState { get; set; }
        bool IsActivated { get; }
        string ActivationKey { get; }
        System.Threading.Tasks.Task<Suite.Common.Account.TotalCleanerStatus> TotalCleanerEnroll();
        System.Threading.Tasks.Task<Suite.Common.Account.TotalCleanerStatus> TotalCleanerStatus();
    }
    public interface IUserInfo
    {
        string Email { get; }
        string UserName { get; }
        string PlanName { get; }
        DateTimeOffset MemberSince { get; }
        bool ShowMemberSince { get; }
    }
}
namespace Suite.Client.Communication
{
    public interface ICommunicationInvalidatedActions
    {
        /// <summary>
        /// The callback is asynchronous, and the caller keeps the returned IDisposable for this
        /// registration.
        /// </summary>
        IDisposable RegisterAction(string componentName, Func<Task> invalidateAsyncFunc);
    }
}
namespace Suite.Client.Consent
{
    public interface IUserConsentHistorian
    {
        event EventHandler<UserConsentChangedEventArgs> UserConsentChanged;
        /// <summary>
        /// A consent identity can be queried, recorded with Acquired, or cleared with Reset.
        /// Changes are reported through UserConsentChanged.
        /// </summary>
        bool HasAcquired(UserConsentIdentity consentIdentity);
        void Acquired(UserConsentIdentity consentIdentity);
        void Reset(UserConsentIdentity consentIdentity);
    }
}
namespace Suite.Client.Debugging
{
    public interface IDebugInfoService
    {
        /// <summary>
        /// The event has no payload, so a handler learns only that debug info was requested.
        /// </summary>
        event EventHandler DebugInfoRequested;
        void RequestDebugInfo();
    }
    public interface IQuirksInfoService
    {
        event EventHandler<ValueEventArgs<QuirksInfo>> QuirksInfoChanged;
        QuirksInfo QuirksInfo { get; }
    }
}
namespace Suite.Client.Launchers
{
    public interface ITotalCleanerLauncherService
    {
        void StartTotalCleaner();
        bool IsTotalCleanerInstalled();
    }
    public interface IUltraVpnLauncherService
    {
        System.Threading.Tasks.Task StartUltraVpnAsync();
    }
}
namespace Suite.Client.PrivacyPolicy
{
    public interface IPrivacypolicyPresenterService
    {
        System.Threading.Tasks.Task<bool> IsPrivacyPolicyDisplayRequired();
        void SaveUserConsent();
    }
}
namespace Suite.Client.Settings
{
    public interface IGeneralSettings : System.ComponentModel.INotifyPropertyChanged
    {
        bool RunOnWindowsLaunch { get; set; }
        bool StartMinimized { get; set; }
        bool ShowNotifications { get; set; }
        bool AutoUpdateEnabled { get; set; }
    }
}
namespace Suite.Client.StartupCommands
{
    /// <summary>
    /// The value tells a handler whether the command line arrived at startup or from a second
    /// instance. Unassigned, the members take the values 0 and 1.
    /// </summary>
    public enum CommandLineSource
    {
        StartupCommand,
        SecondInstance
    }
    public interface ICommandLineHandler
    {
        Task Handle(CommandLineSource source, Foundation.Sdk.RawCommandLine commandLine);
    }
}
namespace Suite.Client.Tracking
{
    public static class SignInActions
    {
        /// <summary>
        /// These are const strings, so their values are compiled into each caller. Changing one
        /// requires rebuilding every caller that uses it.
        /// </summary>
        public const string Start = "start";
        public const string End = "end";
    }
    public static class SignInAuthMethods
    {
        public const string Password = "password";
        public const string DeepLink = "deep_link";
        public const string ForgotPassword = "forgot_password";
    }
}
namespace Suite.Client.Update
{
    public interface IApplicationUpdate : INotifyPropertyChanged
    {
        Foundation.Update.UpdateState State { get; }
        Foundation.Update.UpdateDetails Details { get; }
        /// <summary>
        /// Progress is nullable, so it can be absent while State and Details still hold values.
        /// </summary>
        Percentage? Progress { get; }
        void Install();
    }
    public interface IUpdateWallService
    {
        /// <summary>
        /// The event carries the same array type that TryGetUpdateWallAsync returns.
        /// </summary>
        event EventHandler<ValueEventArgs<Foundation.Promotions.UpdateWall[]>> UpdateWallRequested;
        Task<Foundation.Promotions.UpdateWall[]> TryGetUpdateWallAsync();
    }
}
namespace Suite.Client.Versions
{
    public interface IVersionsInfo
    {
        /// <summary>
        /// The collection is read-only to consumers but observable, so they can follow changes
        /// without replacing the reference.
        /// </summary>
        Foundation.Common.Collections.IObservableReadOnlyCollection<Suite.Common.Communication.EngineInfoDetailsItem> EngineInfoDetails { get; }
    }
}
