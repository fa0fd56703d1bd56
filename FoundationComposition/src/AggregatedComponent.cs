using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Composition
{
    /// <summary>
    /// A component made of other components, registered in the order they are enumerated.
    /// </summary>
    public abstract class AggregatedComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AddComponents(EnumerateComponents());
        }

        protected abstract IEnumerable<ICompositionComponent> EnumerateComponents();
    }
}
