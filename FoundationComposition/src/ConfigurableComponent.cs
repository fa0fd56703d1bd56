/*
 * A composition component whose parts are a fixed internal set supplied by subclasses plus
 * components added at run time, given to the AggregatedComponent base as one sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Composition
{
    public class ConfigurableComponent : AggregatedComponent
    {
        private readonly List<ICompositionComponent> _components;

        public ConfigurableComponent()
        {
            _components = new List<ICompositionComponent>();
        }

        public void AddComponent(ICompositionComponent component)
        {
            Check.NotNull(component, nameof(component));

            _components.Add(component);
        }

        /// <summary>
        /// Sealed, so subclasses add parts only through EnumerateInternalComponents; internal
        /// components come first, then added ones in insertion order.
        /// </summary>
        protected sealed override IEnumerable<ICompositionComponent> EnumerateComponents()
        {
            return EnumerateInternalComponents().Concat(_components);
        }

        protected virtual IEnumerable<ICompositionComponent> EnumerateInternalComponents()
        {
            return Enumerable.Empty<ICompositionComponent>();
        }
    }
}
