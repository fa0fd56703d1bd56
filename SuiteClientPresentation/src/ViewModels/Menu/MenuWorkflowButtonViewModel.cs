/*
 * Shows a menu button tied to one workflow type T, whose command starts a new T through the
 * workflow manager. Navigation in the main region updates IsActive to reflect whether any current
 * workflow is a T. Consent changes for AttentionIdentity refresh RequiresAttention. SetGroupOwner
 * lets another button lend its icons and description, and hides a button that owns its own group.
 * OnInitialize attaches the navigation handler that drives IsActive, and OnCleanup detaches the
 * same handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common.Collections;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Consent;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    /// <summary>
    /// Subclasses must supply Order and may override AttentionIdentity, Group, IsEnabled,
    /// DisabledTooltip, IsVisible and SubButtons. T must be a workflow class that the injected
    /// factory can create.
    /// </summary>
    public abstract class MenuWorkflowButtonViewModel<T> : ViewModel, IMenuButtonViewModel
        where T : class, IWorkflow
    {
        private readonly IRegionNavigationNotifications _navigationNotifications;
        private readonly IUserConsentHistorian _userConsentHistorian;
        private readonly IFactory<T> _workflowFactory;
        private readonly IWorkflowManager _workflowManager;

        /// <summary>
        /// These keep the constructor's values so that SetGroupOwner(null) can restore the button's
        /// own look after a group owner lent its icons and text.
        /// </summary>
        private readonly string _defaultIconKey;
        private readonly string _defaultActiveIconKey;
        private readonly string _defaultDescription;

        private bool _isVisible;
        private bool _isActive;
        private bool _isAvailable;
        private IMenuButtonViewModel _groupOwner;
        private string _iconKey;
        private string _activeIconKey;
        private string _description;

        private readonly string _disabledTooltip;
        private readonly bool _isEnabled;
        private readonly string _group;
        private readonly IPresentationCommand _command;
        private readonly IObservableReadOnlyCollection<IMenuButtonViewModel>
                         _subButtons;

        public abstract int Order { get; }

        protected MenuWorkflowButtonViewModel(
            IFactory<T> workflowFactory,
            IWorkflowManager workflowManager,
            IRegionNavigationNotifications navigationNotifications,
            IUserConsentHistorian userConsentHistorian,
            string iconKey,
            string activeIconKey,
            string description,
            bool isVisible = true)
        {
            // These defaults describe a button with no group, no sub-buttons and no disabled
            // tooltip that is always enabled. Subclasses change them only through the virtual
            // properties, since the fields are readonly.
            _isAvailable = true;
            _group = string.Empty;
            _isEnabled = true;
            _disabledTooltip = string.Empty;
            _subButtons = new ObservableList<IMenuButtonViewModel>();

            Check.NotNull(workflowFactory, nameof(workflowFactory));
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(navigationNotifications, nameof(navigationNotifications));
            Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));

            Check.NotEmpty(iconKey, nameof(iconKey));
            Check.NotEmpty(activeIconKey, nameof(activeIconKey));
            Check.NotEmpty(description, nameof(description));

            _workflowFactory = workflowFactory;
            _workflowManager = workflowManager;
            _navigationNotifications = navigationNotifications;
            _userConsentHistorian = userConsentHistorian;
            // The chained assignment stores one argument as both the current and the default
            // value, so the two start equal.
            IconKey = _defaultIconKey = iconKey;
            ActiveIconKey = _defaultActiveIconKey = activeIconKey;
            Description = _defaultDescription = description;
            IsVisible = isVisible;

            _command = new DelegateCommand(async () =>
            {
                // If a T is already running in the main region and its navigator cannot go back, a
                // click does nothing, so a T already showing its first page is not restarted. In
                // every other case a new transient T is run with ForceRun.
                if (_workflowManager
                       .CurrentWorkflows
                       .FirstOrDefault(x => x is T) is { } workflow &&
                    workflow.Region == PresentationRegions.Main &&
                    !workflow.Navigator.CanNavigateBack())
                {
                    return;
                }

                await
                    _workflowManager
                   .RunAsync(_workflowFactory.CreateTransient(), WorkflowRunOptions.ForceRun)
                   .ConfigureAwait(false);
            });
        }

        /// <summary>
        /// RequiresAttention and the consent subscription both compare against this identity, so an
        /// override changes which consent they track.
        /// </summary>
        protected virtual UserConsentIdentity AttentionIdentity => UserConsentIdentity.Empty;

        public string IconKey
        {
            get => _iconKey;
            private set => _iconKey = value;
        }

        public string ActiveIconKey
        {
            get => _activeIconKey;
            private set => _activeIconKey = value;
        }

        public string Description
        {
            get => _description;
            private set => _description = value;
        }

        public virtual string Group => _group;

        public virtual bool IsEnabled => _isEnabled;

        public virtual string DisabledTooltip => _disabledTooltip;

        public virtual bool IsVisible
        {
            // All three conditions must hold. For example, with _isVisible and IsAvailable both
            // true, the button is still hidden once SetGroupOwner(this) has been called.
            get => _isVisible && IsAvailable && _groupOwner != this;
            private set => SetProperty(ref _isVisible, value);
        }

        public bool IsActive
        {
            get => _isActive;
            private set => SetProperty(ref _isActive, value);
        }

        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                // IsVisible reads IsAvailable, so a change to IsVisible is raised here too, after
                // every set.
                SetProperty(ref _isAvailable, value);
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        public IPresentationCommand Command => _command;

        [ChildAttribute]
        public virtual IObservableReadOnlyCollection<IMenuButtonViewModel>
            SubButtons => _subButtons;

        public bool RequiresAttention => !_userConsentHistorian.HasAcquired(AttentionIdentity);

        /// <summary>
        /// An owner equal to this only hides the button and keeps its current texts. A different
        /// owner copies that owner's icon, active icon and description, while null restores the
        /// defaults. The private text setters raise nothing themselves, so the three notifications
        /// at the end run on every path.
        /// </summary>
        public void SetGroupOwner(IMenuButtonViewModel owner)
        {
            _groupOwner = owner;
            if (_groupOwner == this)
            {
                RaisePropertyChanged(nameof(IsVisible));
            }
            else
            {
                RaisePropertyChanged(nameof(IsVisible));
                if (_groupOwner == null)
                {
                    IconKey = _defaultIconKey;
                    ActiveIconKey = _defaultActiveIconKey;
                    Description = _defaultDescription;
                }
                else
                {
                    IconKey = _groupOwner.IconKey;
                    ActiveIconKey = _groupOwner.ActiveIconKey;
                    Description = _groupOwner.Description;
                }
            }

            RaisePropertyChanged(nameof(IconKey));
            RaisePropertyChanged(nameof(ActiveIconKey));
            RaisePropertyChanged(nameof(Description));
        }

        /// <summary>
        /// This handler keeps IsActive current and stays attached until OnCleanup removes it.
        /// </summary>
        protected override void OnInitialize() =>
            _navigationNotifications.
               Navigated += OnNavigated;

        protected override void OnCleanup() =>
            _navigationNotifications.
               Navigated -= OnNavigated;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // Consent changes for other identities are ignored. Only a match with
            // AttentionIdentity re-reads RequiresAttention from the historian.
            yield return EventBinding.Bind<UserConsentChangedEventArgs>(
                x => _userConsentHistorian.UserConsentChanged += x,
                x => _userConsentHistorian.UserConsentChanged -= x,
                x =>
                {
                    if (x.ConsentIdentity == AttentionIdentity)
                    {
                        RaisePropertyChanged(nameof(RequiresAttention));
                    }
                });
        }

        private void 
            OnNavigated(
                object o, 
                RegionNavigationEventArgs p)
        {
            if (p.Region == PresentationRegions.Main)
            {
                // Any current workflow of type T counts, even one outside the main region. Only a
                // navigation in the main region triggers the check, and the extra notification is
                // raised whether or not the value changed.
                IsActive = 
                    _workflowManager.CurrentWorkflows.Any(
                        workflow => workflow is T);
                RaisePropertyChanged(nameof(IsActive));
            }
        }
    }
}
