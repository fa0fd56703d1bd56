/*
 * Builds the top-level antivirus menu entry, which opens the antivirus workflow through the shared
 * menu base class. It owns two child buttons, recover files and antivirus settings, created from
 * factories and stored as its sub-buttons. It is enabled only while the engine is initialized and
 * no engine update is under way. During an update it shows an update-specific disabled tooltip.
 * The subscriptions it provides re-raise IsEnabled and DisabledTooltip when the engine or update
 * state changes. They also re-raise IsAttentionVisible when consent for its attention identity
 * changes.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using System;
	using System.Collections.Generic;
	using Foundation.Annotations;
	using Foundation.Common.Collections;
	using Foundation.Composition.Lifetimes;
	using Foundation.Sdk.Composition;
	using Foundation.Sdk.Presentation.ViewModels.Navigation;
	using Suite.Client.Presentation.Workflows;
	using Foundation.Sdk.Presentation.ViewModels;
	using Suite.Client.Av.Presentation.Workflows.Main;
	using Suite.Client.Consent;
	using Suite.Client.Presentation.ViewModels.Menu;

	internal sealed class AvMenuButtonViewModel : MenuWorkflowButtonViewModel<IAntivirusWorkflow>, IAvMenuButtonViewModel
	{
		private readonly IAntivirusStatusInfo antivirusStatusInfo;

		private readonly IAntivirusUpdateInfo antivirusUpdateInfo;

		private readonly IUserConsentHistorian userConsentHistorian;

		private readonly IObservableReadOnlyCollection<IMenuButtonViewModel> subButtons;

		public AvMenuButtonViewModel(
			IFactory<IAntivirusWorkflow> workflowFactory,
			IWorkflowManager workflowManager,
			IRegionNavigationNotifications navigationNotifications,
			IUserConsentHistorian userConsentHistorian,
			IAntivirusStatusInfo antivirusStatusInfo,
			IAntivirusUpdateInfo antivirusUpdateInfo,
			IFactory<IAvRecoverFilesMenuButtonViewModel> recoverFilesButtonFactory,
			IFactory<IAvSettingsMenuButtonViewModel> settingsButtonFactory)
			: base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "Menu_Antivirus_Icon", "Menu_Antivirus_ActiveIcon", "Antivirus")
		{
			// The two info sources and both child factories are checked here. userConsentHistorian
			// is only handed on to the base constructor and stored.
			Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));
			Check.NotNull(antivirusUpdateInfo, nameof(antivirusUpdateInfo));
			Check.NotNull(recoverFilesButtonFactory, nameof(recoverFilesButtonFactory));
			Check.NotNull(settingsButtonFactory, nameof(settingsButtonFactory));

			this.antivirusStatusInfo = antivirusStatusInfo;
			this.antivirusUpdateInfo = antivirusUpdateInfo;
			this.userConsentHistorian = userConsentHistorian;

			// The recovery and settings screens hang under this button in the menu.
			var buttons = new ObservableList<IMenuButtonViewModel>
			{
				recoverFilesButtonFactory.Create(),
				settingsButtonFactory.Create()
			};
			// Each child is given this button as its group owner, so every sub-button knows which
			// entry it hangs under.
			foreach (var button in buttons)
			{
				button.SetGroupOwner(this);
			}
			subButtons = buttons;
		}

		/// <summary>
		/// Returns 1, the same value as its recover-files and settings children. The performance
		/// and USB buttons return 2.
		/// </summary>
		public override int Order
		{
			get
			{
				return 1;
			}
		}

		public override string DisabledTooltip
		{
			get
			{
				// Any update state other than None selects the update tooltip. With no update
				// running, the tooltip falls back to base.Description.
				if (antivirusUpdateInfo.UpdateState != global::Calvotor.Abstractions.Update.EngineUpdateState.None)
				{
					return Suite.Client.Localization.Properties.Aura.Resources.Security_Update_DisabledTooltip;
				}
				return base.Description;
			}
		}

		public override bool IsEnabled
		{
			get
			{
				// The engine must be Initialized and the update state None. For example,
				// Initialized with an update running gives false, and any other engine state gives
				// false whatever the update state is.
				if (antivirusStatusInfo.EngineState == global::Calvotor.Abstractions.Engine.EngineState.Initialized)
				{
					return antivirusUpdateInfo.UpdateState == global::Calvotor.Abstractions.Update.EngineUpdateState.None;
				}
				return false;
			}
		}

		public override IObservableReadOnlyCollection<IMenuButtonViewModel> SubButtons
		{
			get
			{
				return subButtons;
			}
		}

		protected override UserConsentIdentity AttentionIdentity
		{
			get
			{
				return UserConsentIdentities.AntivirusRequiresAttention;
			}
		}

		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			// The consent handler ignores changes for other identities and re-raises
			// IsAttentionVisible only when the identity matches AttentionIdentity.
			yield return EventBinding.Bind(delegate(EventHandler<UserConsentChangedEventArgs> d)
			{
				userConsentHistorian.UserConsentChanged += d;
			}, delegate(EventHandler<UserConsentChangedEventArgs> d)
			{
				userConsentHistorian.UserConsentChanged -= d;
			}, delegate(UserConsentChangedEventArgs d)
			{
				if (d.ConsentIdentity == AttentionIdentity)
				{
					RaisePropertyChanged("IsAttentionVisible");
				}
			});
			// IsEnabled reads both EngineState and UpdateState, so it is bound to each of them.
			yield return Bind(() => antivirusStatusInfo.EngineState, () => IsEnabled);
			yield return Bind(() => antivirusUpdateInfo.UpdateState, () => IsEnabled);
			// DisabledTooltip also reads UpdateState, so a change in update state refreshes it as
			// well as IsEnabled.
			yield return Bind(() => antivirusUpdateInfo.UpdateState, () => DisabledTooltip);
		}
	}
}
