using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.DisposeTracing.Harmony
{
    /// <summary>
    /// Traces every Dispose call of the program's own disposable classes (see
    /// <see cref="DisposeTracer"/>) while the container lives.
    /// </summary>
    public sealed class DisposeTracerComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendContainerScopeService<DisposeTracer>();
        }
    }
}
