/*
 * Backs an About screen by exposing the application version, two engine version strings looked up
 * in the versions info, and three commands. The privacy and terms commands open their URLs in the
 * browser service. The diagnostic command launches the diagnostics app, is enabled only while the
 * launcher reports it available, and reports any failure in a toast. ProvideSubscriptions ties
 * both engine strings to EngineInfoDetails through Bind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Diagnostics.Launcher;
using Foundation.Sdk;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using NLog;
using Suite.Client.Presentation.ViewModels.Properties;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Versions;
using Suite.Common.Browser;

namespace Suite.Client.Presentation.ViewModels
{
	public class AboutViewModel : ViewModel, IAboutViewModel
	{
		public AboutViewModel(IMessageToastService messageToastService, IDiagnosticsLauncher diagnosticsLauncher,
			IExternalUrlsSource externalUrlsSource, IProductInstance productInstance, IBrowserService browserService,
			IVersionsInfo versionsInfo)
		{
			Check.NotNull(messageToastService, nameof(messageToastService));
			Check.NotNull(diagnosticsLauncher, nameof(diagnosticsLauncher));
			Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
			Check.NotNull(productInstance, nameof(productInstance));
			Check.NotNull(browserService, nameof(browserService));
			Check.NotNull(versionsInfo, nameof(versionsInfo));

			_messageToastService = messageToastService;
			_diagnosticsLauncher = diagnosticsLauncher;
			_versionsInfo = versionsInfo;

			// The version is read once here, so AppVersion returns this snapshot rather than
			// rereading productInstance.
			_appVersion = productInstance.Version;

			PrivacyPolicyCommand = new DelegateCommand(() =>
			{
				// The URL is fetched each time the command runs, not when it is constructed.
				browserService.OpenUrl(externalUrlsSource.GetPrivacyPolicyUrl());
			});

			TermsOfServiceCommand = new DelegateCommand(() =>
			{
				browserService.OpenUrl(externalUrlsSource.GetTermsOfServiceUrl());
			});

			// The can-execute delegate reads IsAvailable each time it is evaluated.
			DiagnosticCommand = new DelegateCommand(Diagnostics, () => _diagnosticsLauncher.IsAvailable);
		}

		public IPresentationCommand PrivacyPolicyCommand { get; }

		public IPresentationCommand TermsOfServiceCommand { get; }

		public IPresentationCommand DiagnosticCommand { get; }


		public Version AppVersion => _appVersion;

		/// <summary>
		/// Entries are matched by Name against localized resource text; a missing entry or a null
		/// Value yields an empty string.
		/// </summary>
		public string VirusSignatures =>
			_versionsInfo.EngineInfoDetails.FirstOrDefault(item => item.Name == Resources.Client_Common_About_VirusSignatures)
				?.Value ?? string.Empty;

		public string AntivirusEngine =>
			_versionsInfo.EngineInfoDetails.FirstOrDefault(item => item.Name == Resources.Client_Common_About_Engine)?.Value ?? string.Empty;

		private void Diagnostics()
		{
			try
			{
				_diagnosticsLauncher.LaunchDiagnosticApp(true);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error launching diagnostic app");
				// The exception message is appended directly after the resource text.
				_messageToastService.Show(Resources.Client_Common_DiagnosticAppEror + ex.Message, true);
			}
		}

		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			// One binding per derived property, both keyed on the same source collection.
			yield return Bind(() => _versionsInfo.EngineInfoDetails, () => VirusSignatures);
			yield return Bind(() => _versionsInfo.EngineInfoDetails, () => AntivirusEngine);
		}

		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		private readonly IDiagnosticsLauncher _diagnosticsLauncher;
		private readonly IMessageToastService _messageToastService;
		private readonly IVersionsInfo _versionsInfo;

		#region свойства для отображения в представлении

		// версия приложения
		private readonly Version _appVersion;

		#endregion свойства для отображения в представлении
	}
}
