/*
 * Backs the application header with a title, visibility flags, partner, quirks info, environment
 * and window commands (minimize, hide, help, back). The constructor null-checks every dependency
 * and builds the commands, but the partner, quirks info and environment only track their services
 * after OnInitialize. OnInitialize registers this object as the header's IHeaderControls,
 * subscribes to three service change events and then pulls the current values. OnCleanup reverses
 * the registration and each subscription, so the two calls must be paired. The back command starts
 * as navigation in the Main-region workflow, can be swapped through BackCommand, and can be
 * restored from DefaultBackCommand.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Debugging;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.Workflows;
using Suite.Common;
using Suite.Common.Account;
using Suite.Common.Browser;
using System.Linq;



namespace Suite.Client.Presentation.ViewModels
{
	/// <summary>
	/// Implements both IHeaderViewModel and IHeaderControls, and OnInitialize hands the registrar
	/// the IHeaderControls view of this object.
	/// </summary>
	internal sealed class HeaderViewModel : ViewModel, IHeaderViewModel, IHeaderControls
	{
		private readonly IWorkflowManager workflowManager;
		private readonly IHeaderRegistrar headerRegistrar;
		private readonly IExternalUrlsSource externalUrlsSource;
		private readonly IQuirksInfoService quirksInfoService;
		private readonly IPartnerInfoService partnerInfoService;
		private readonly ISuiteEnvironmentProvider environmentProvider;
		/// <summary>
		/// Kept apart from backCommand so the built-in navigation survives when BackCommand is
		/// replaced and can be reassigned later.
		/// </summary>
		private readonly IPresentationCommand defaultBackCommand;
		private string title;
		private bool isLogoVisible;
		private bool isHidden;
		private bool isOverlay;
		private bool isContrast;
		private QuirksInfo quirksInfo;
		private SuiteEnvironment environment;
		private SuitePartner partner;
		private bool isBackVisible;
		private IPresentationCommand backCommand;
		private readonly IPresentationCommand minimizeCommand;
		private readonly IPresentationCommand closeCommand;
		private readonly IPresentationCommand helpCommand;
		
		public HeaderViewModel(IWorkflowManager workflowManager,IMainWindowControls mainWindowControls,IHeaderRegistrar headerRegistrar,IExternalUrlsSource externalUrlsSource,IBrowserService browserService,IQuirksInfoService quirksInfoService,
			IPartnerInfoService partnerInfoService,
			ISuiteEnvironmentProvider environmentProvider)
		{
			// All eight arguments are checked before any is stored. mainWindowControls and
			// browserService are not kept as fields; they live on only inside the commands built
			// below.
			Check.NotNull(workflowManager,ChockStockDiometric.FromInt(1590));
			Check.NotNull(mainWindowControls,ChockStockDiometric.FromInt(1624));
			Check.NotNull(headerRegistrar,ChockStockDiometric.FromInt(1664));
			Check.NotNull(externalUrlsSource,ChockStockDiometric.FromInt(578));
			Check.NotNull(browserService,ChockStockDiometric.FromInt(652));
			Check.NotNull(quirksInfoService,ChockStockDiometric.FromInt(1698));
			Check.NotNull(partnerInfoService,ChockStockDiometric.FromInt(1052));
			Check.NotNull(environmentProvider,ChockStockDiometric.FromInt(1736));
			this.workflowManager = workflowManager;
			this.headerRegistrar = headerRegistrar;
			this.externalUrlsSource = externalUrlsSource;
			this.quirksInfoService = quirksInfoService;
			this.partnerInfoService = partnerInfoService;
			this.environmentProvider = environmentProvider;
			this.minimizeCommand = new DelegateCommand(mainWindowControls.Minimize);
			this.closeCommand = new DelegateCommand(mainWindowControls.Hide);
			// HelpUrl is read each time the command runs, not once here, so the browser always
			// gets the URL the source returns at that moment.
			this.helpCommand = new DelegateCommand(() => browserService.OpenUrl(this.HelpUrl));
			this.defaultBackCommand = new DelegateCommand(NavigateBack);
			// Starting values before OnInitialize: BackCommand is the default command, quirks info
			// and environment are their Default values, and partner and title keep their type
			// defaults.
			this.backCommand = this.defaultBackCommand;
			this.quirksInfo = QuirksInfo.Default;
			this.environment = SuiteEnvironment.Default;
		}

		public SuitePartner Partner
		{
			get
			{
				return this.partner;
			}
			private set
			{
				this.SetProperty(ref this.partner,value,null,ChockStockDiometric.FromInt(1092));
			}
		}
		public bool IsContrast
		{
			get
			{
				return this.isContrast;
			}
			set
			{
				this.SetProperty(ref this.isContrast,value,null,ChockStockDiometric.FromInt(1778));
			}
		}
		public bool IsHidden
		{
			get
			{
				return this.isHidden;
			}
			set
			{
				this.SetProperty(ref this.isHidden,value,null,ChockStockDiometric.FromInt(1802));
			}
		}
		public bool IsLogoVisible
		{
			get
			{
				return this.isLogoVisible;
			}
			set
			{
				this.SetProperty(ref this.isLogoVisible,value,null,ChockStockDiometric.FromInt(1822));
			}
		}
		public bool IsOverlay
		{
			get
			{
				return this.isOverlay;
			}
			set
			{
				this.SetProperty(ref this.isOverlay,value,null,ChockStockDiometric.FromInt(1852));
			}
		}
		public QuirksInfo QuirksInfo
		{
			get
			{
				return this.quirksInfo;
			}
			private set
			{
				this.SetProperty(ref this.quirksInfo,value,null,ChockStockDiometric.FromInt(1874));
			}
		}
		public SuiteEnvironment Environment
		{
			get
			{
				return this.environment;
			}
			private set
			{
				this.SetProperty(ref this.environment,value,null,ChockStockDiometric.FromInt(1898));
			}
		}
		public bool IsBackVisible
		{
			get
			{
				return this.isBackVisible;
			}
			set
			{
				this.SetProperty(ref this.isBackVisible,value,null,ChockStockDiometric.FromInt(1924));
			}
		}
		/// <summary>
		/// The setter takes whatever command a caller supplies. DefaultBackCommand gives callers
		/// the built-in one to put back.
		/// </summary>
		public IPresentationCommand BackCommand
		{
			get
			{
				return this.backCommand;
			}
			set
			{
				this.SetProperty(ref this.backCommand,value,null,ChockStockDiometric.FromInt(1954));
			}
		}
		public IPresentationCommand DefaultBackCommand
		{
			get
			{
				return this.defaultBackCommand;
			}
		}
		/// <summary>
		/// Computed on each read from the stored quirks info: true if client quirks are enabled,
		/// otherwise equal to the service flag. For example, client false and service true gives
		/// true; both false gives false.
		/// </summary>
		public bool ShowQuirksInfo
		{
			get
			{
				bool IsClientQuirksEnabled = this.quirksInfo.IsClientQuirksEnabled;
				bool isEnabled = IsClientQuirksEnabled;
				if (!isEnabled)
				{
					bool result = this.quirksInfo.IsServiceQuirksEnabled;
					return result;
				}
				return true;
			}
		}
		/// <summary>
		/// False while the environment equals SuiteEnvironment.Default, which it does from
		/// construction until the provider reports another value.
		/// </summary>
		public bool ShowEnvironment
		{
			get
			{
				return this.environment != SuiteEnvironment.Default;
			}
		}
		public IPresentationCommand MinimizeCommand
		{
			get
			{
				return this.minimizeCommand;
			}
		}
		public IPresentationCommand CloseCommand
		{
			get
			{
				return this.closeCommand;
			}
		}
		public IPresentationCommand HelpCommand
		{
			get
			{
				return this.helpCommand;
			}
		}
		/// <summary>
		/// Not cached; each read asks the URL source again.
		/// </summary>
		public Uri HelpUrl
		{
			get
			{
				return this.externalUrlsSource.GetSupportFaqUrl();
			}
		}
		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.SetProperty(ref this.title,value,null,ChockStockDiometric.FromInt(1980));
			}
		}
		/// <summary>
		/// Subscribing before the three Update calls means a change raised right after subscription
		/// is still handled, and the updates then load the current values even if no event ever
		/// fires.
		/// </summary>
		protected override void OnInitialize()
		{
			this.headerRegistrar.Register((IHeaderControls)this);
			this.quirksInfoService.QuirksInfoChanged += this.OnQuirksInfoChanged;
			this.partnerInfoService.PartnerChanged += this.OnPartnerChanged;
			this.environmentProvider.EnvironmentChanged += this.OnEnvironmentChanged;
			this.UpdateQuirksInfo();
			this.UpdatePartner();
			this.UpdateEnvironment();
		}
		/// <summary>
		/// Removes the same method groups added in OnInitialize, so after cleanup the services no
		/// longer call into this object.
		/// </summary>
		protected override void OnCleanup()
		{
			this.headerRegistrar.Unregister((IHeaderControls)this);
			this.quirksInfoService.QuirksInfoChanged -= this.OnQuirksInfoChanged;
			this.partnerInfoService.PartnerChanged -= this.OnPartnerChanged;
			this.environmentProvider.EnvironmentChanged -= this.OnEnvironmentChanged;
		}
		/// <summary>
		/// The handlers ignore the event payload and re-read from the service, so the service's
		/// current value is the one that counts.
		/// </summary>
		private void OnQuirksInfoChanged(object app,ValueEventArgs<QuirksInfo> args)
		{
			this.UpdateQuirksInfo();
		}
		private void OnPartnerChanged(object app,ValueEventArgs<SuitePartner> args)
		{
			this.UpdatePartner();
		}
		private void OnEnvironmentChanged(object app,EventArgs args)
		{
			this.UpdateEnvironment();
		}
		/// <summary>
		/// SetProperty covers the QuirksInfo setter; the extra RaisePropertyChanged call sends one
		/// more notification, named by a ChockStockDiometric value, each time this runs.
		/// </summary>
		private void UpdateQuirksInfo()
		{
			this.QuirksInfo = this.quirksInfoService.QuirksInfo;
			base.RaisePropertyChanged(ChockStockDiometric.FromInt(1994));
		}
		/// <summary>
		/// Unlike the other two updates, only the setter's own notification is raised here.
		/// </summary>
		private void UpdatePartner()
		{
			this.Partner = this.partnerInfoService.Partner;
		}
		/// <summary>
		/// Same pattern as UpdateQuirksInfo: the setter notification and then one extra one.
		/// </summary>
		private void UpdateEnvironment()
		{
			this.Environment = this.environmentProvider.Environment;
			base.RaisePropertyChanged(ChockStockDiometric.FromInt(2026));
		}
		/// <summary>
		/// Picks the first current workflow whose Region is Main. If there is none, the
		/// null-conditional makes the call a no-op.
		/// </summary>
		private void NavigateBack()
		{
			this.workflowManager.CurrentWorkflows.FirstOrDefault(workflow=>workflow.Region == PresentationRegions.Main)?.Navigator.NavigateBack();
		}

	}
}
