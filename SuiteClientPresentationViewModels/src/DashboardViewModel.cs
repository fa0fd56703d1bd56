/*
 * Builds the dashboard's state from plugin-supplied card, state and banner view models, plus
 * profile and partner data from two services. The constructor creates one instance from each
 * registered factory. OnInitialize then computes the derived values once and subscribes to the
 * service events. ProvideSubscriptions keeps the derived values current as the state and banner
 * collections change. OnCleanup removes the service handlers that OnInitialize added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Suite.Client.Account;
using Foundation.Common.Collections;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Common.Account;
using static Foundation.Sdk.Presentation.ViewModels.NotifyCollectionChangedExtensions;
using static Foundation.Sdk.Presentation.ViewModels.ObservableReadOnlyCollectionExtensions;
using static Foundation.Sdk.Composition.FactoryExtensions;
using static Foundation.Sdk.Composition.ObservableCollectionExtensions;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class DashboardViewModel : ViewModel, IDashboardViewModel
    {
        /// <summary>
        /// Both services are kept so OnInitialize can subscribe to their events and OnCleanup can
        /// unsubscribe.
        /// </summary>
        private readonly IProfileInfoService _profileInfoService;
        private readonly IPartnerInfoService _partnerInfoService;

        private bool _isError;
        private string _errorMessage;
        private IDashboardBannerViewModel _banner;
        /// <summary>
        /// Read from the service in the constructor and replaced only by OnProfileInfoChanged, so
        /// UserName stays valid before initialization.
        /// </summary>
        private ProfileInfo _profileInfo;
        private SuitePartner _partner;

        private bool _isActive;

        public DashboardViewModel(
            IPluginCatalog<IFactory<IDashboardCardViewModel>> dashboardCardRegister,
            IPluginCatalog<IFactory<IDashboardStateViewModel>> dashboardStateRegister,
            IPluginCatalog<IFactory<IDashboardBannerViewModel>> dashboardBannerRegister,
            IProfileInfoService profileInfoService,
            IPartnerInfoService partnerInfoService
        )
        {
            Check.NotNull(dashboardCardRegister, nameof(dashboardCardRegister));
            Check.NotNull(dashboardStateRegister, nameof(dashboardStateRegister));
            Check.NotNull(dashboardBannerRegister, nameof(dashboardBannerRegister));
            Check.NotNull(profileInfoService, nameof(profileInfoService));
            Check.NotNull(partnerInfoService, nameof(partnerInfoService));

            // Each factory is called once here, so each collection holds one view model per
            // registered plugin.
            Cards = dashboardCardRegister.Plugins.Select(factory => factory.Create()).OrderBy(p => p.Order, true);
            States = dashboardStateRegister.Plugins.Select(factory => factory.Create());
            Banners = dashboardBannerRegister.Plugins.Select(factory => factory.Create());

            _profileInfoService = profileInfoService;
            _partnerInfoService = partnerInfoService;

            _profileInfo = _profileInfoService.ProfileInfo;
        }

        [Child]
        public IObservableReadOnlyCollection<IDashboardStateViewModel> States { get; }

        [Child]
        public IObservableReadOnlyCollection<IDashboardBannerViewModel> Banners { get; }

        [Externally, Child]
        public IFooterViewModel Footer { get; private set; }

        public SuitePartner Partner
        {
            get => _partner;
            private set => SetProperty(ref _partner, value, nameof(Partner));
        }

        public IDashboardBannerViewModel Banner
        {
            get => _banner;
            private set => SetProperty(ref _banner, value, nameof(Banner));
        }

        [Child]
        public IObservableReadOnlyCollection<IDashboardCardViewModel> Cards { get; }

        public bool IsError
        {
            get => _isError;
            private set => SetProperty(ref _isError, value, nameof(IsError));
        }

        public bool IsActive
        {
            get => _isActive;
            private set => SetProperty(ref _isActive, value, nameof(IsActive));
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value, nameof(ErrorMessage));
        }

        /// <summary>
        /// This is computed from _profileInfo and has no setter, so OnProfileInfoChanged must raise
        /// the change notification for it by hand.
        /// </summary>
        public string UserName => _profileInfo.FirstName;

        /// <summary>
        /// Each yielded IDisposable is a subscription; States uses DeepBind and Banners uses Bind,
        /// and each calls its recompute method.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return States.DeepBind(OnStatesChanged);
            yield return Banners.Bind(OnBannersChanged);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The derived values are computed once here rather than waiting for a change, so
            // IsError, ErrorMessage, Banner and Partner are set even if no event ever fires.
            OnStatesChanged();
            OnBannersChanged();
            OnPartnerInfoChanged(_partnerInfoService.Partner);

            // Handlers are attached only after the initial values are set, and they must be
            // detached in OnCleanup or the services keep calling this instance.
            _profileInfoService.ProfileInfoChanged += OnProfileInfoChanged;
            _partnerInfoService.PartnerChanged += OnPartnerChanged;
        }

        protected override void OnCleanup()
        {
            _profileInfoService.ProfileInfoChanged -= OnProfileInfoChanged;
            _partnerInfoService.PartnerChanged -= OnPartnerChanged;

            base.OnCleanup();
        }

        private void OnStatesChanged()
        {
            // With an empty States collection, both flags become false and ErrorMessage becomes
            // null.
            IsError = States.Any(x => x.IsError);
            IsActive = States.Any(x => x.IsActive);
            // The lowest Priority state with a non-blank message wins. For example, with priority
            // 1 having " " and priority 2 having "Offline", priority 1 is skipped as whitespace
            // and "Offline" is chosen.
            ErrorMessage = States.OrderBy(x => x.Priority).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.ErrorMessage))?.ErrorMessage;
        }

        private void OnBannersChanged()
        {
            // The banner with the lowest Priority is shown, or null when no banner plugins exist.
            Banner = Banners.OrderBy(x => x.Priority).FirstOrDefault();
        }

        private void OnProfileInfoChanged(ProfileInfo e)
        {
            _profileInfo = e;
            RaisePropertyChanged(nameof(UserName));
        }

        private void OnPartnerInfoChanged(SuitePartner e)
        {
            Partner = e;
        }

        /// <summary>
        /// These two overloads unwrap ValueEventArgs so event-driven updates and the direct call in
        /// OnInitialize share one code path.
        /// </summary>
        private void OnProfileInfoChanged(object _, ValueEventArgs<ProfileInfo> args)
        {
            OnProfileInfoChanged(args.Value);
        }

        private void OnPartnerChanged(object _, ValueEventArgs<SuitePartner> args)
        {
            OnPartnerInfoChanged(args.Value);
        }
    }
}
