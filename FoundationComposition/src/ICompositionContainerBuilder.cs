/*
 * Fluent builder in which AddComponent and WithOptions each return a builder so calls can chain,
 * and Build produces the finished container.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface ICompositionContainerBuilder
    {
        ICompositionContainerBuilder AddComponent(ICompositionComponent compositionComponent);

        ICompositionContainerBuilder WithOptions(CompositionContainerOptionsBuilder optionsBuilder);

        ICompositionContainer Build();
    }
}
