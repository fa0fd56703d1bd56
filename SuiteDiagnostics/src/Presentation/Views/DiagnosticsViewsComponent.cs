using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Shutdown;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.Window;
using Suite.Diagnostics.Presentation.Services;
using Suite.Diagnostics.Presentation.ViewModels;

namespace Suite.Diagnostics.Presentation.Views
{
	/// <summary>
	/// The tool's window: the presentation SDK's threading, regions, main window and dialogs, the
	/// view models, the application and the system services the view models call. The SDK's WPF
	/// component stays out: its view tracking and second-instance handling need services that this
	/// tool does not have.
	/// </summary>
	public sealed class DiagnosticsViewsComponent : ICompositionComponent
	{
		public void Register(ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, nameof(registrar));

			registrar.AddComponent<SdkPresentationComponent>();
			registrar.AddComponent<PresentationWindowComponent>();
			registrar.AddComponent(new SdkDialogsComponent(PresentationRegions.Dialog));
			registrar.AddComponent<DiagnosticsPresentationComponent>();
			registrar.AddComponent<DiagnosticsViewModelsComponent>();

			registrar.RegisterSingleton<IApplication, IApplicationControls, DiagnosticsApplication>();
			registrar.RegisterSingleton<IApplicationStartup, DiagnosticsApplicationStartup>();
			// Decorates the application controls registered above and replaces the main window's
			// closing handler with one that asks the shutdown approvers.
			registrar.AddComponent<ApplicationShutdownComponent>();

			registrar.RegisterSingleton<ISystemDialogFactory, SystemDialogFactory>();
			registrar.RegisterSingleton<IClipboardService, ClipboardService>();
		}
	}
}
