/*
 * Presents one ignored threat entry, exposing its location as the name, a size computed in the
 * background and a command that removes the entry from the whitelist. The constructor starts the
 * size computation without awaiting it, so Size stays empty until the file system query finishes
 * and the setter raises change notification. Unignoring awaits the whitelist removal and shows a
 * toast only when it reports success.
 */
namespace Suite.Client.Av.Presentation.ViewModels
{
    using System;
    using System.IO.Abstractions;
    using System.Threading.Tasks;

    using Foundation.Annotations;
    using Foundation.Sdk.Presentation.Composition;
    using Foundation.Sdk.Presentation.ViewModels;
    using Foundation.Sdk.Presentation.ViewModels.Commands;

    using Suite.Client.Helpers;
    using Suite.Client.Presentation.ViewModels.Toasts;

    [NonComposable]
    internal sealed class IgnoredThreatItemViewModel : ViewModel, IIgnoredThreatItemViewModel
    {
        private readonly Suite.Common.Av.Communication.WhitelistElement element;
        private readonly IWhitelist whitelist;
        private readonly IMessageToastService messageToastService;
        private readonly IFileSystem fileSystem;
        private string size;
        private readonly IPresentationCommand unignoreCommand;

        public IgnoredThreatItemViewModel(
            Suite.Common.Av.Communication.WhitelistElement element,
            IWhitelist whitelist,
            IMessageToastService messageToastService,
            IFileSystem fileSystem)
        {
            // Starts empty so bindings read a non-null value before the background size arrives.
            size = string.Empty;
            this.element = Check.NotNull(element, nameof(element));
            this.whitelist = Check.NotNull(whitelist, nameof(whitelist));
            this.messageToastService = Check.NotNull(messageToastService, nameof(messageToastService));
            this.fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
            this.unignoreCommand = new AsyncCommand(this.UnignoreAsync);
            // Not awaited: the constructor returns before the size is known.
            CalculateSizeAsync();
        }

        public string Name => element.Location;

        public string Size
        {
            get => size;
            set => SetProperty(ref size, value);
        }

        public IPresentationCommand UnignoreCommand => unignoreCommand;

        private async Task UnignoreAsync()
        {
            bool success = await whitelist.RemoveAsync(element).ConfigureAwait(false);
            // A false result shows nothing to the user.
            if (success)
            {
                messageToastService.Show(AvResources.ThreatRemoveSuccess, false, Day0Events.Subscriptions.ThreatsListUndoOperationTracking, false);
            }
        }

        private async void CalculateSizeAsync()
        {
            // Assigning through the Size setter, not the field, lets SetProperty notify bindings
            // of the new value.
            Size = await FileAndDirectorySizeChecker.GetSizeAsync(fileSystem, element.Location).ConfigureAwait(false);
        }
    }
}
