/*
 * Initialize registers the quarantine folder with the whitelist controls as a hidden entry of type
 * Path. In the path checks of WhitelistProvider, a Path entry matches the folder itself and every
 * path beneath it, so the folder's contents are covered by a single entry.
 */
using Calvotor.Abstractions.Whitelist;
using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.Scanner.Whitelist
{
    /// <summary>
    /// Adds the quarantine folder to the whitelist as a hidden path item.
    /// </summary>
    [ContainerScoped(ContainerType.Service)]
    internal class WhitelistInitializationService : IContainerScopeService
    {
        private readonly ILocationsProvider _locationsProvider;

        private readonly IWhitelistControls _whitelistControls;

        public WhitelistInitializationService(ILocationsProvider locationsProvider, IWhitelistControls whitelistControls)
        {
            Check.NotNull(locationsProvider, nameof(locationsProvider));
            Check.NotNull(whitelistControls, nameof(whitelistControls));

            _locationsProvider = locationsProvider;
            _whitelistControls = whitelistControls;
        }

        public void Initialize()
        {
            _whitelistControls.AddHiddenItem(_locationsProvider.QuarantineFolder, WhitelistItemType.Path);
        }
    }
}
