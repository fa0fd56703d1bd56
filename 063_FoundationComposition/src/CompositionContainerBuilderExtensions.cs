using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Composition
{
    public static class CompositionContainerBuilderExtensions
    {
        public static ICompositionContainerBuilder AddComponent<TComponent>(this ICompositionContainerBuilder builder)
            where TComponent : ICompositionComponent, new()
        {
            return Check.NotNull(builder, nameof(builder)).AddComponent(new TComponent());
        }

        public static ICompositionContainerBuilder AddComponents(this ICompositionContainerBuilder builder, IEnumerable<ICompositionComponent> components)
        {
            Check.NotNull(builder, nameof(builder));
            foreach (var component in Check.NotNull(components, nameof(components)))
            {
                builder = builder.AddComponent(component);
            }

            return builder;
        }
    }
}
