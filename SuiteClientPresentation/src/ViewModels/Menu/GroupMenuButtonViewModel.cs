/*
 * Wraps another menu button so it can be placed in a group, passing most properties through to the
 * wrapped source unchanged. SetGroupOwner gives the icon keys and description to an owner button,
 * or, when a button is given itself as owner, detaches it and forces it hidden. Property changes
 * raised by the source are re-raised under the same name. Cleanup unsubscribes from the source and
 * also cleans up the source.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using NLog;
using System.Globalization;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels.Menu
{
    public class GroupMenuButtonViewModel : ViewModel, IMenuButtonViewModel
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The wrapped button, subscribed to in the constructor and cleaned up together with this
        /// wrapper in OnCleanup.
        /// </summary>
        private readonly IMenuButtonViewModel source;

        /// <summary>
        /// When set, supplies the icon keys and description in place of the source.
        /// </summary>
        private IMenuButtonViewModel? owner;
        /// <summary>
        /// Null means visibility follows the source, and false forces the button hidden.
        /// </summary>
        private bool? isVisibleOverridden;

        public GroupMenuButtonViewModel(IMenuButtonViewModel source)
        {
            this.source = source;

            this.source.PropertyChanged += SourceOnPropertyChanged;
        }
        
        public int Order => source.Order;

        public bool IsActive => source.IsActive;

        public bool IsEnabled => source.IsEnabled;

        [SuppressMessage("Sonar", "S2292:Trivial properties should be auto-implemented", Justification = "Property is overridden in places.")]
        public bool IsVisible => GetIsVisible();

        /// <summary>
        /// The owner's value wins only if it is non-null, so an owner with a null IconKey still
        /// shows the source's icon.
        /// </summary>
        public string? IconKey => owner?.IconKey ?? source.IconKey;

        public string? ActiveIconKey => owner?.ActiveIconKey ?? source.ActiveIconKey;

        public string? Description => owner?.Description ?? source.Description;

        public string? Group => source.Group;

        [SuppressMessage("Usage", "CA1063:Implement IDisposable Correctly", Justification = "IPresentationCommands have no unnamaged resources.")]
        public IPresentationCommand Command => source.Command;

        public bool RequiresAttention => source.RequiresAttention;

        public Foundation.Common.Collections.IObservableReadOnlyCollection<IMenuButtonViewModel> SubButtons => source.SubButtons;

        public string? DisabledTooltip => source.DisabledTooltip;

        public void SetGroupOwner(IMenuButtonViewModel owner)
        {
            Logger.Trace(
                CultureInfo.InvariantCulture,
                "{0}(owner={2}) on button {1}",
                nameof(GroupMenuButtonViewModel) + " " + nameof(SetGroupOwner),
                Description,
                owner?.Description);
            
            // Passing this button itself as owner is how it leaves a group, rather than owning
            // itself.
            if (owner == this)
            {
                // Detach from group
                this.owner = null;
                // A detached button stays hidden even when the source reports IsVisible true.
                this.isVisibleOverridden = false;
            }
            else
            {
                this.owner = owner;
                // Joining a group clears any earlier detach override, so visibility follows the
                // source again.
                this.isVisibleOverridden = null;
            }

            // Every property that reads the owner or the override may now have a new value, so
            // each is announced for bindings.
            RaisePropertyChanged(nameof(IconKey));
            RaisePropertyChanged(nameof(ActiveIconKey));
            RaisePropertyChanged(nameof(Description));
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(Group));
        }

        private bool GetIsVisible()
        {
            // For example, an override of false with a visible source gives false, and a null
            // override with a visible source gives true.
            var visible= isVisibleOverridden ?? source.IsVisible;

            Logger.Trace(
                CultureInfo.InvariantCulture,
                "{0}: {1} on button {2} (override {3}, source {4})",
                nameof(GroupMenuButtonViewModel) + "." + nameof(IsVisible),
                visible,
                Description,
                isVisibleOverridden,
                source.IsVisible);

            return visible;
        }

        private void SourceOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Logger.Trace(
                CultureInfo.InvariantCulture,
                "{0}.{2} on button {1}",
                nameof(GroupMenuButtonViewModel) + "." + nameof(IsVisible),
                Description,
                e.PropertyName);

            // Bindings on this wrapper refresh whenever the source changes a property, under the
            // same property name.
            RaisePropertyChanged(e.PropertyName);
        }

        protected override void OnCleanup()
        {
            source.PropertyChanged -= SourceOnPropertyChanged;
            // The wrapper owns its source, so cleaning up the wrapper ends the source's life too.
            source.Cleanup();

            base.OnCleanup();
        }
    }
}
