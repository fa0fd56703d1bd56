/*
 * Creates selectable components that share one detect result and one component selector. It passes
 * itself along so each component can build its own children through the same factory.
 */
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper.Components
{
    internal sealed class SelectableComponentFactory
    {
        private readonly IDetectResult _detectResult;
        private readonly IComponentSelector _componentSelector;

        public SelectableComponentFactory(IDetectResult detectResult, IComponentSelector componentSelector)
        {
            Annotations.Check.NotNull(detectResult, nameof(detectResult));
            Annotations.Check.NotNull(componentSelector, nameof(componentSelector));

            _detectResult = detectResult;
            _componentSelector = componentSelector;
        }

        public ISelectableComponent Create(IComponentMetadata component, ISelectableComponent parent)
        {
            // parent is null for a root package and is the creating component for a feature.
            return new SelectableComponent(component, _detectResult, _componentSelector, this, parent);
        }
    }
}
