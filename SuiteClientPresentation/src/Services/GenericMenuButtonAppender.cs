/*
 * Adds the dashboard, identity, profile and privacy menu button factories to a shared plugin
 * register when its scope initializes, in that order. Each Register call returns a disposable
 * registration. All four registrations are kept in one bag, so a single Dispose withdraws them
 * together. Dispose is meant to follow Initialize on the same instance, because only that instance
 * holds the registration handles.
 */
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Presentation.Services
{
    [SuppressMessage("Microsoft.Usage", "CA1812:InternalClassNeverInstantiated.Global", Justification = "Instantiated via composition.")]
    internal sealed class GenericMenuButtonAppender :
        IContainerScopeService
    {
        /// <summary>
        /// This register is typed on the base menu button factory, and the four specific factories
        /// are added to it.
        /// </summary>
        private readonly IPluginRegister<IFactory<IMenuButtonViewModel>> _pluginRegister;
        private readonly IFactory<IDashboardMenuButtonViewModel> _dashboardFactory;
        private readonly IFactory<IIdentityMenuButtonViewModel> _identityFactory;
        private readonly IFactory<IProfileMenuButtonViewModel> _profileFactory;
        private readonly IFactory<IPrivacyMenuButtonViewModel> _privacyFactory;
        /// <summary>
        /// Holds the handles returned by Register in Initialize; disposing the bag removes those
        /// registrations.
        /// </summary>
        private readonly DisposableBag _disposable;

        public GenericMenuButtonAppender(
            IPluginRegister<IFactory<IMenuButtonViewModel>> pluginRegister,
            IFactory<IDashboardMenuButtonViewModel> dashboardFactory,
            IFactory<IIdentityMenuButtonViewModel> identityFactory,
            IFactory<IProfileMenuButtonViewModel> profileFactory,
            IFactory<IPrivacyMenuButtonViewModel> privacyFactory)
        {
            // The arguments are all checked before any field is set, so a null argument stops
            // construction with no partly assigned object.
            Check.NotNull(pluginRegister, nameof(pluginRegister));
            Check.NotNull(dashboardFactory, nameof(dashboardFactory));
            Check.NotNull(identityFactory, nameof(identityFactory));
            Check.NotNull(profileFactory, nameof(profileFactory));
            Check.NotNull(privacyFactory, nameof(privacyFactory));

            _pluginRegister = pluginRegister;
            _dashboardFactory = dashboardFactory;
            _identityFactory = identityFactory;
            _profileFactory = profileFactory;
            _privacyFactory = privacyFactory;
            _disposable = new DisposableBag(1);
        }


        public void Initialize()
        {
            // Every Register result goes into the bag. A handle left out of the bag would keep
            // that factory registered after Dispose.
            _disposable.Add(_pluginRegister.Register(_dashboardFactory));
            _disposable.Add(_pluginRegister.Register(_identityFactory));
            _disposable.Add(_pluginRegister.Register(_profileFactory));
            _disposable.Add(_pluginRegister.Register(_privacyFactory));
        }


        public void Dispose()
        {
            _disposable.Dispose();
        }
    }
}
