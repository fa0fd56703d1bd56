/*
 * Registers a fixed set of tracking definitions, one for each view-model interface, with the
 * registrar passed to the constructor, and keeps the handle each registration returns.
 * Definitions() builds the definitions lazily. Initialize enumerates them and stores every handle
 * in _definitions, and Dispose disposes those handles. Initialize must run before Dispose has
 * anything to release. Each definition sets where events are placed, plus the command executions
 * or property sets that get reported, with their action key and optional notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Presentation.ViewModels.Toasts;

namespace Suite.Client.Presentation.Tracking
{
	internal sealed class SuitePresentationTrackingDefinitions : IContainerScopeService
	{
		private readonly IViewModelTrackingDefinitionRegistrar _registrar;
		/// <summary>
		/// Holds one handle per registered definition, in the order they were yielded. It is the
		/// only reference this class keeps to the registrations, so Dispose depends on it.
		/// </summary>
		private readonly List<IDisposable> _definitions = new List<IDisposable>();

		public SuitePresentationTrackingDefinitions(IViewModelTrackingDefinitionRegistrar registrar)
		{
			// The registrar is checked here, at construction, before it is stored and later used
			// by Initialize.
			Check.NotNull(registrar, nameof(registrar));

			_registrar = registrar;
		}

		public void Initialize()
		{
			// Select is lazy, so the definitions are only built and registered as AddRange walks
			// the iterator, one after another in yield order. Calling Initialize a second time
			// would register the whole set again and add a second handle for each definition.
			_definitions.AddRange(Definitions().Select(e => _registrar.Register(e)));
		}

		public void Dispose()
		{
			// The list is not cleared afterwards, so a second Dispose call would dispose every
			// handle again.
			_definitions.ForEach(disposable => disposable.Dispose());
		}

		/// <summary>
		/// This is an iterator, so no definition is built until the caller enumerates it. Each
		/// block ends in Build(), which turns the fluent builder into one
		/// ViewModelTrackingDefinition.
		/// </summary>
		private static IEnumerable<ViewModelTrackingDefinition> Definitions()
		{
			// Both dialog commands take their action key from that command's own parameter object.
			// Their notes come from passing the dialog's Content to that parameter object's
			// NotesFunc, so each dialog instance decides what is recorded.
			yield return TrackingDefinition.For<ICustomDialogViewModel>()
				.Placement(vm => vm.Placement)
				.WhenExecuted(vm => vm.DefaultCommand, builder => builder.Action(vm => vm.DefaultCommandParameters.Action).Notes(vm => vm.DefaultCommandParameters.NotesFunc(vm.Content)))
				.WhenExecuted(vm => vm.CancelCommand, builder => builder.Action(vm => vm.CancelCommandParameters.Action).Notes(vm => vm.CancelCommandParameters.NotesFunc(vm.Content)))
				.Build();

			yield return TrackingDefinition.For<ICriticalDialogViewModel>()
				.Placement(vm => vm.Placement)
				.WhenExecuted(vm => vm.DefaultCommand, builder => builder.Action(vm => vm.DefaultCommandParameters.Action).Notes(vm => vm.DefaultCommandParameters.NotesFunc(vm.Content)))
				.WhenExecuted(vm => vm.CancelCommand, builder => builder.Action(vm => vm.CancelCommandParameters.Action).Notes(vm => vm.CancelCommandParameters.NotesFunc(vm.Content)))
				.Build();

			// When LearnMoreUrl is null the notes are null, and null! only silences the nullable
			// warning. Otherwise the notes combine the URL with the Partner.
			yield return TrackingDefinition.For<IDetailsDialogViewModel>()
				.PlacementFromParent()
				.WhenExecuted(vm => vm.LearnMoreCommand, builder => builder.Action(TrackingKeys.CommandTracking.Action).Notes(vm => vm.LearnMoreUrl != null ? SuiteUrlTrackingNotes.Create(vm.LearnMoreUrl, vm.Partner) : null!))
				.Build();

			// Toasts report only their placement, which is read from each instance; no commands
			// are tracked.
			yield return TrackingDefinition.For<IToastViewModel>()
				.Placement(vm => vm.Placement)
				.Build();

			// CloseCommand is reported with the hide key rather than a close key. Help notes are
			// always built from HelpUrl and Partner, with no null check like the one in the
			// details dialog.
			yield return TrackingDefinition.For<IHeaderViewModel>()
				.PlacementFromRegion(PresentationRegions.Main)
				.WhenExecuted(vm => vm.HelpCommand, builder => builder.Action(TrackingKeys.HelpTracking.Action).Notes(vm => SuiteUrlTrackingNotes.Create(vm.HelpUrl, vm.Partner)))
				.WhenExecuted(vm => vm.MinimizeCommand, builder => builder.Action(TrackingKeys.WindowCommandTracking.ActionMinimize))
				.WhenExecuted(vm => vm.CloseCommand, builder => builder.Action(TrackingKeys.WindowCommandTracking.ActionHide))
				.Build();

			yield return TrackingDefinition.For<IMenuViewModel>()
				.PlacementFromRegion(PresentationRegions.Main)
				.WhenExecuted(vm => vm.BackCommand, builder => builder.Action(TrackingKeys.NavigationCommandTracking.ActionBack))
				.Build();

			// Each menu button tracks its single Command under its own navigation key, all placed
			// in the main region.
			yield return TrackingDefinition.For<IDashboardMenuButtonViewModel>()
				.PlacementFromRegion(PresentationRegions.Main)
				.WhenExecuted(vm => vm.Command, builder => builder.Action(TrackingKeys.NavigationCommandTracking.ActionDashboard))
				.Build();

			yield return TrackingDefinition.For<IIdentityMenuButtonViewModel>()
				.PlacementFromRegion(PresentationRegions.Main)
				.WhenExecuted(vm => vm.Command, builder => builder.Action(TrackingKeys.NavigationCommandTracking.ActionIdentity))
				.Build();

			yield return TrackingDefinition.For<IProfileMenuButtonViewModel>()
				.PlacementFromRegion(PresentationRegions.Main)
				.WhenExecuted(vm => vm.Command, builder => builder.Action(TrackingKeys.NavigationCommandTracking.ActionProfile))
				.Build();

			yield return TrackingDefinition.For<ISettingsMenuButtonViewModel>()
				.PlacementFromRegion(PresentationRegions.Main)
				.WhenExecuted(vm => vm.Command, builder => builder.Action(TrackingKeys.NavigationCommandTracking.ActionSettings))
				.Build();

			yield return TrackingDefinition.For<IPrivacyMenuButtonViewModel>()
				.PlacementFromRegion(PresentationRegions.Main)
				.WhenExecuted(vm => vm.Command, builder => builder.Action(TrackingKeys.NavigationCommandTracking.ActionPrivacy))
				.Build();

			// Page-view definitions use a fixed placement key and track no commands.
			yield return TrackingDefinition.For<ISplashViewModel>()
				.Placement(TrackingKeys.PageViewTracking.Splash)
				.Build();

			yield return TrackingDefinition.For<IPrivacyPolicyViewModel>()
				.Placement(TrackingKeys.PageViewTracking.PrivacyPolicy)
				.Build();

			yield return TrackingDefinition.For<IDashboardViewModel>()
				.Placement(TrackingKeys.PageViewTracking.Dashboard)
				.Build();

			yield return TrackingDefinition.For<IIdentityViewModel>()
				.Placement(TrackingKeys.PageViewTracking.Identity)
				.Build();

			yield return TrackingDefinition.For<IPrivacyViewModel>()
				.Placement(TrackingKeys.PageViewTracking.Privacy)
				.Build();

			yield return TrackingDefinition.For<IProfileViewModel>()
				.Placement(TrackingKeys.PageViewTracking.Profile)
				.Build();

			yield return TrackingDefinition.For<IAboutViewModel>()
				.Placement(TrackingKeys.PageViewTracking.About)
				.Build();

			// ManageCommand, PrivacyPolicyCommand and TermsOfServiceCommand share ActionExternal,
			// so their action key alone does not tell them apart. Each property-set rule records
			// the newly assigned value as its notes.
			yield return TrackingDefinition.For<ISettingsViewModel>()
				.Placement(TrackingKeys.PageViewTracking.Settings)
				.WhenExecuted(vm => vm.ManageCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionExternal))
				.WhenExecuted(vm => vm.SignOutCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionSignOut))
				.WhenExecuted(vm => vm.PrivacyPolicyCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionExternal))
				.WhenExecuted(vm => vm.TermsOfServiceCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionExternal))
				.WhenPropertySet(vm => vm.RunOnWindowsLaunch, builder => builder.Action(TrackingKeys.SettingTracking.RunOnWindowsLaunch).Notes(value => value))
				.WhenPropertySet(vm => vm.StartMinimized, builder => builder.Action(TrackingKeys.SettingTracking.StartMinimized).Notes(value => value))
				.WhenPropertySet(vm => vm.ShowNotifications, builder => builder.Action(TrackingKeys.SettingTracking.ShowNotifications).Notes(value => value))
				.WhenPropertySet(vm => vm.AutoUpdateEnabled, builder => builder.Action(TrackingKeys.SettingTracking.AutoUpdateEnabled).Notes(value => value))
				.Build();

			// Notes are set on the definition, not on a command, and are picked per instance: when
			// IsBlocker is true the blocker dialog key is used, otherwise the plain update-wall
			// key.
			yield return TrackingDefinition.For<IUpdateWallViewModel>()
				.Placement(TrackingKeys.PageViewTracking.UpdateWall)
				.WhenExecuted(vm => vm.BackCommand, builder => builder.Action(TrackingKeys.NavigationCommandTracking.ActionBack))
				.Notes(vm => vm.IsBlocker ? TrackingKeys.DialogTracking.DialogUpdateWallBlocker : TrackingKeys.DialogTracking.DialogUpdateWall)
				.Build();

			// The action key is the instance's Id cast to TrackingKey, so this one definition
			// covers every action view model, each reporting its own key. Placement comes from the
			// parent.
			yield return TrackingDefinition.For<IActionViewModel>()
				.PlacementFromParent()
				.WhenExecuted(vm => vm.ActionCommand, builder => builder.Action(act => (TrackingKey) act.Id))
				.Build();

			// Both the key and the value come from the instance: its ActionKey names the action,
			// and the new IsToggled value becomes the notes.
			yield return TrackingDefinition.For<ISettingsToggleViewModel>()
				.PlacementFromParent()
				.WhenPropertySet(vm => vm.IsToggled, builder => builder.Action(vm => vm.ActionKey).Notes(value => value))
				.Build();

			// The sign-in flow pages each use a fixed page-view placement, and every tracked
			// command maps to its own command key.
			yield return TrackingDefinition.For<ILoginViewModel>()
				.Placement(TrackingKeys.PageViewTracking.Login)
				.WhenExecuted(vm => vm.SignInCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionSignIn))
				.WhenExecuted(vm => vm.ForgotPasswordCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionForgotPassword))
				.WhenExecuted(vm => vm.CreateAccountCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionCreateAccount))
				.Build();

			yield return TrackingDefinition.For<IForgotPasswordViewModel>()
				.Placement(TrackingKeys.PageViewTracking.ForgotPassword)
				.WhenExecuted(vm => vm.SendResetLinkCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionSendResetLink))
				.Build();

			yield return TrackingDefinition.For<IVerificationCodeViewModel>()
				.Placement(TrackingKeys.PageViewTracking.VerificationCode)
				.WhenExecuted(vm => vm.ResendLinkCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionResendLink))
				.Build();

			yield return TrackingDefinition.For<IEmailConfirmedViewModel>()
				.Placement(TrackingKeys.PageViewTracking.EmailConfirmed)
				.WhenExecuted(vm => vm.OpenDashboardCommand, builder => builder.Action(TrackingKeys.CommandTracking.ActionOpenDashboard))
				.Build();

			// The tray quit button uses a tray placement key instead of the main region that the
			// other buttons use.
			yield return TrackingDefinition.For<IQuitTrayButtonViewModel>()
				.Placement(TrackingKeys.TrayTracking.PlacementQuit)
				.WhenExecuted(vm => vm.Command, builder => builder.Action(TrackingKeys.TrayTracking.ActionQuit))
				.Build();
		}
	}
}
