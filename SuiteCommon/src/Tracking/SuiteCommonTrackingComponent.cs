/*
 * Registers the tracking services with the composition container: the user-id and suite-property
 * appenders go into the singleton container-scope collection, the Heap app id provider is a
 * singleton, and the environment appender is added through AppendContainerScopeService.
 */
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Composition;
using Foundation.Tracking.Heap.Abstraction;

namespace Suite.Common.Tracking
{
    public sealed class SuiteCommonTrackingComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendToSingletonCollection<IContainerScopeService, UserIdGlobalPropertyAppender>();
            registrar.AppendToSingletonCollection<IContainerScopeService, SuiteGlobalPropertiesAppender>();
            registrar.RegisterSingleton<IHeapApplicationIdProvider, HeapApplicationIdProvider>();
            registrar.AppendContainerScopeService<EnvironmentGlobalPropertyAppender>();
        }
    }
}
