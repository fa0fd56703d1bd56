namespace Suite.Client.Av.Presentation.ViewModels.Menu
{
	using System;
	using System.Collections.Generic;
	using Foundation.Common.Collections;
	using Foundation.Sdk.Presentation.ViewModels;
	using Suite.Client.Av.Presentation.Workflows.Main;
	using Suite.Client.Consent;
	using Suite.Client.Presentation.ViewModels.Menu;

	/// <summary>
	/// Main antivirus menu button; its sub-buttons and attention state come from the injected
	/// status, update and consent sources.
	/// </summary>
	internal sealed class AvMenuButtonViewModel : MenuWorkflowButtonViewModel<IAntivirusWorkflow>, IAvMenuButtonViewModel
	{
		private readonly IAntivirusStatusInfo antivirusStatusInfo;

		private readonly IAntivirusUpdateInfo antivirusUpdateInfo;

		private readonly IUserConsentHistorian userConsentHistorian;

		private readonly IObservableReadOnlyCollection<IMenuButtonViewModel> subButtons;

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
				// The update-failure tooltip wins whenever the update state is not Ok, even if the
				// engine is also not ready; otherwise the base description is shown.
				if (antivirusUpdateInfo.UpdateState != global::Calvotor.Abstractions.Update.EngineUpdateState.Ok)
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
				// Enabled only when the engine is Ready and the update state is Ok; any other
				// combination disables the button.
				if (antivirusStatusInfo.EngineState == global::Calvotor.Abstractions.Engine.EngineState.Ready)
				{
					return antivirusUpdateInfo.UpdateState == global::Calvotor.Abstractions.Update.EngineUpdateState.Ok;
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
			yield return EventBinding.Bind(delegate(EventHandler<UserConsentChangedEventArgs> d)
			{
				userConsentHistorian.UserConsentChanged += d;
			}, delegate(EventHandler<UserConsentChangedEventArgs> d)
			{
				userConsentHistorian.UserConsentChanged -= d;
			}, delegate(UserConsentChangedEventArgs d)
			{
				// Only changes to this button's own consent identity refresh the attention
				// indicator; other consent changes are ignored.
				if (d.ConsentIdentity == AttentionIdentity)
				{
					RaisePropertyChanged("IsAttentionVisible");
				}
			});
			// IsEnabled reads both engine and update state, so each source needs its own binding
			// or the button would not re-evaluate when only one changes.
			yield return Bind(() => antivirusStatusInfo.EngineState, () => IsEnabled);
			yield return Bind(() => antivirusUpdateInfo.UpdateState, () => IsEnabled);
			yield return Bind(() => antivirusUpdateInfo.UpdateState, () => DisabledTooltip);
		}
	}
}
