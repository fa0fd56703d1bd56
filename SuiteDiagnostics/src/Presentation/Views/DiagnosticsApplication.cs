using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.Window;
using Suite.Diagnostics.Presentation.ViewModels;

namespace Suite.Diagnostics.Presentation.Views
{
	/// <summary>
	/// Opens the main window with the main view model, then runs the startup that shows the first
	/// screen.
	/// </summary>
	internal sealed class DiagnosticsApplication : SdkApplication
	{
		private readonly IFactory<IMainViewModel> mainViewModelFactory;
		private readonly IApplicationStartup applicationStartup;

		/// <summary>
		/// Both injected dependencies must not be null; the two holders go to the base without a
		/// check here.
		/// </summary>
		public DiagnosticsApplication(
			UIThreadSchedulerHolder mainThreadScheduler,
			MainWindowHolder mainWindowHolder,
			IFactory<IMainViewModel> mainViewModelFactory,
			IApplicationStartup applicationStartup)
			: base(mainThreadScheduler, mainWindowHolder)
		{
			this.mainViewModelFactory = Check.NotNull(mainViewModelFactory, nameof(mainViewModelFactory));
			this.applicationStartup = Check.NotNull(applicationStartup, nameof(applicationStartup));
		}

		protected override IApplicationStartup ApplicationStartup => this.applicationStartup;

		/// <summary>
		/// The window is created directly rather than through the container, so it takes no
		/// injected services.
		/// </summary>
		protected override System.Windows.Window CreateMainWindow()
		{
			return new MainWindow();
		}

		protected override IViewModel CreateMainViewModel()
		{
			return this.mainViewModelFactory.Create();
		}
	}
}
