/*
 * Backs the application menu: it builds the button list once from the plugged-in factories,
 * exposes the back, contact-support, help-center and about commands, and tracks the visibility
 * flags and the current partner. OnInitialize must run before the menu is live. It resets the
 * flags, registers with the menu registrar, reads the current partner and assigns group owners,
 * and only then subscribes to button-collection and partner changes. OnCleanup undoes the
 * subscriptions and the registration. Back navigation defaults to the main-region workflow, but
 * BackCommand can be replaced from outside, and ResetToDefaults restores it.
 */
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Common.Data;
using Foundation.Common.Threading;
using Foundation.Diagnostics;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Tracking;
using Suite.Client.Account;
using Suite.Client.Localization;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.About;
using Suite.Client.Presentation.Workflows.Privacy;
using Foundation.Auth;
using Suite.Client.Presentation.Workflows.Settings;
using Suite.Client.Presentation.Workflows.Profile;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Composition.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Suite.Client.Presentation.ViewModels.Update;
using Suite.Common.Account;
using Suite.Common.Browser;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.ViewModels.Menu
{
	#region Menu view model implementation
	internal sealed class MenuViewModel : ViewModel, IMenuViewModel, IMenuControls
	{
		public MenuViewModel
		(
			IWorkflowManager workflowManager,
			IAboutWorkflow aboutWorkflow,
			IExternalUrlsSource externalUrlsSource,
			IBrowserService browserService,
			IPluginCatalog<IFactory<IMenuButtonViewModel>> buttonsPluginRegister,
			IMenuRegistrar menuRegistrar,
			IPartnerInfoService partnerInfoService,
			IUserInfo userInfo
		)
		{
			Check.NotNull ( workflowManager, nameof ( workflowManager ) );
			Check.NotNull ( aboutWorkflow, nameof ( aboutWorkflow ) );
			Check.NotNull ( externalUrlsSource, nameof ( externalUrlsSource ) );
			Check.NotNull ( browserService, nameof ( browserService ) );
			Check.NotNull ( buttonsPluginRegister, nameof ( buttonsPluginRegister ) );
			Check.NotNull ( menuRegistrar, nameof ( menuRegistrar ) );
			Check.NotNull ( partnerInfoService, nameof ( partnerInfoService ) );
			Check.NotNull ( userInfo, nameof ( userInfo ) );

			this.workflowManager = workflowManager;
			this.menuRegistrar = menuRegistrar;
			this.partnerInfoService = partnerInfoService;
			this.aboutWorkflow = aboutWorkflow;
			this.defaultBackCommand = new DelegateCommand(DefaultBackAction);
			// Back starts as the default command at construction, before OnInitialize resets it
			// again.
			this.backCommand = this.DefaultBackCommand;
			// The URL is fetched inside the lambda, so each execution asks the source again rather
			// than reusing a value captured at construction.
			this.contactSupportCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetContactSupportUrl()));
			// Each registered factory is asked for one button here, and the result is ordered by
			// each button's Order.
			this.buttons = buttonsPluginRegister.Plugins.Select(factory => factory.Create())
								.OrderBy(x=>x.Order, true);
			
			// As with contact support, the help-center URL is looked up on every execution.
			this.helpCenterCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetHelpCenterUrl()));
			this.aboutPageCommand = new AsyncCommand (AboutPageExecute);
			this.userInfo = userInfo;
		}


		public IPresentationCommand DefaultBackCommand
		{
			get
			{
				return this.defaultBackCommand;
			}
		}

		public IPresentationCommand ContactSupportCommand
		{
			get
			{
				return this.contactSupportCommand;
			}
		}
		
		public IPresentationCommand HelpCenterCommand
		{
			get
			{
				return this.helpCenterCommand;
			}
		}
		
		public IPresentationCommand AboutPageCommand
		{
			get
			{
				return this.aboutPageCommand;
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
				this.SetProperty ( ref this.isBackVisible, value );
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
				this.SetProperty ( ref this.isLogoVisible, value );
			}
		}

		public bool IsMenuVisible
		{
			get
			{
				return this.isMenuVisible;
			}
			set
			{
				// The trace carries this instance's hash code so entries from different menu
				// instances can be told apart.
				Logger.Trace ( CultureInfo.InvariantCulture, "IsMenuVisible = {0} [#{1}]", value, GetHashCode () );
				this.SetProperty ( ref this.isMenuVisible, value );
			}
		}
		
		public IPresentationCommand BackCommand
		{
			get
			{
				return this.backCommand;
			}
			set
			{
				this.SetProperty ( ref this.backCommand,  value );
			}
		}

		public SuitePartner Partner
		{
			get { return this.partner; }
			private set { this.SetProperty ( ref this.partner, value ); }
		}

		public IUserInfo UserInfo
		{
			get { return this.userInfo; }
		}

		[Child]
		[Externally]
		public IUpdateViewModel Update
		{
			get
			{
				return this.update;
			}
			private set
			{
				this.update = value;
			}
		}

		[Child]
		public IObservableReadOnlyCollection<IMenuButtonViewModel> Buttons
		{
			get
			{
				return this.buttons;
			}
		}

		private void OnCollectionChanged ( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
		{
			this.UpdateGroupOwnerButtons ();
		}

		/// <summary>
		/// Buttons with a null or empty Group are left untouched. In a group of one or two buttons,
		/// the one with the lowest Order becomes owner of every member, itself included: orders 5
		/// and 3 make the Order 3 button owner of both. In a group of more than two buttons, every
		/// member has its owner cleared to null. When Orders are equal, the button that comes first
		/// in Buttons wins, because OrderBy is stable.
		/// </summary>
		private void UpdateGroupOwnerButtons ()
		{
			var groups = this.Buttons.Where ( x => !string.IsNullOrEmpty ( x.Group ) ).GroupBy ( x => x.Group );
			foreach ( var group in groups.ToList () )
			{
				var buttonsInTheGroup = group.ToList ();
				if ( buttonsInTheGroup.Count > 2 )
				{
					foreach ( var item in buttonsInTheGroup )
					{
						item.SetGroupOwner ( null );
					}
					continue;
				}

				if ( buttonsInTheGroup.Count > 0 )
				{
					var owner = buttonsInTheGroup.OrderBy ( x => x.Order ).First ();
					foreach ( var item in buttonsInTheGroup )
					{
						item.SetGroupOwner ( owner );
					}
				}
			}
		}

		protected override void OnInitialize ()
		{
			this.ResetToDefaults ();
			this.menuRegistrar.Register ( this );
			this.SetPartner ( this.partnerInfoService.Partner );
			// Owners are computed once here because the collection-changed handler is attached
			// only on the next line.
			this.UpdateGroupOwnerButtons ();
			this.buttons.CollectionChanged += this.OnCollectionChanged;
			this.partnerInfoService.PartnerChanged += this.PartnerInfoChangedHandler;
		}

		protected override void OnCleanup ()
		{
			this.buttons.CollectionChanged -= this.OnCollectionChanged;
			this.partnerInfoService.PartnerChanged -= this.PartnerInfoChangedHandler;
			this.menuRegistrar.Unregister ( this );
		}

		private void ResetToDefaults ()
		{
			Logger.Trace ( "MenuViewModel::ResetToDefaults" );
			this.IsMenuVisible = false;
			this.IsBackVisible = false;
			this.IsLogoVisible = false;
			this.BackCommand = this.DefaultBackCommand;
		}

		private void DefaultBackAction ()
		{
			// If no current workflow is in the main region, the null-conditional call turns back
			// into a no-op.
			var mainWorkflow = this.workflowManager.CurrentWorkflows.FirstOrDefault ( wf => wf.Region == PresentationRegions.Main );
			mainWorkflow?.Navigator.NavigateBack ();
		}

		private Task AboutPageExecute ()
		{
			// The menu itself is handed to the about workflow as its explicit workflow data, and
			// the run's task is returned to the AsyncCommand.
			return this.workflowManager.RunAsync ( this.aboutWorkflow, ExplicitDependency.From(WorkflowData.From(this)) );
		}

		private void PartnerInfoChangedHandler ( object sender, Foundation.Common.ValueEventArgs<SuitePartner> args )
		{
			// The new partner arrives in the args and is applied the same way as the initial value
			// read in OnInitialize.
			this.SetPartner ( args.Value );
		}

		private void SetPartner ( SuitePartner partner )
		{
			this.Partner = partner;
		}

		private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger ();

		private readonly IMenuRegistrar menuRegistrar;
		private readonly IWorkflowManager workflowManager;
		private readonly IAboutWorkflow aboutWorkflow;
		private readonly IPartnerInfoService partnerInfoService;

		private IPresentationCommand backCommand;
		private bool isBackVisible;
		private bool isLogoVisible;
		private bool isMenuVisible;
		private SuitePartner partner;
		private readonly IPresentationCommand defaultBackCommand;
		private readonly IPresentationCommand contactSupportCommand;
		private readonly IPresentationCommand aboutPageCommand;
		private readonly IPresentationCommand helpCenterCommand;
		private readonly IUserInfo userInfo;

		private IUpdateViewModel? update;

		private readonly IObservableReadOnlyCollection<IMenuButtonViewModel> buttons;
	}
	#endregion
}
