using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Composition
{
    public static class CompositionContainerBuilderExtensions
    {
        public static ICompositionContainerBuilder AddComponent<TComponent>(this ICompositionContainerBuilder builder)
            where TComponent : ICompositionComponent, new()
        {
            // new TComponent() runs only after the builder passes its null check, because the
            // receiver is evaluated before the argument.
            return Check.NotNull(builder, nameof(builder)).AddComponent(new TComponent());
        }

        /// <summary>Adds a component made from the delegate, as <see cref="CompositionComponent.Create"/> does.</summary>
        public static ICompositionContainerBuilder AddComponent(this ICompositionContainerBuilder builder, Action<ICompositionRegistrar> register)
        {
            return Check.NotNull(builder, nameof(builder)).AddComponent(CompositionComponent.Create(register));
        }

        public static ICompositionContainerBuilder AddComponents(this ICompositionContainerBuilder builder, IEnumerable<ICompositionComponent> components)
        {
            Check.NotNull(builder, nameof(builder));
            foreach (var component in Check.NotNull(components, nameof(components)))
            {
                // Reassigned on each pass, so the builder returned by AddComponent is the one used
                // next. An implementation may return a different builder.
                builder = builder.AddComponent(component);
            }

            return builder;
        }
    }
}
