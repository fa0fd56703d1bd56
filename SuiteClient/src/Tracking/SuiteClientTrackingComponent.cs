/*
 * Registers the client's tracking services on top of the base app tracking registrations. These
 * are the platform event tracking component, singleton storage path providers for Gpr, Heap and
 * platform event records, an HTTP response consumer that ignores responses, and the app start
 * tracking service as a container-scope service.
 */
using System.Net.Http;
using App.Common.Sdk.Tracking;
using App.Common.Sdk.Tracking.Gpr;
using App.Common.Sdk.Tracking.Heap;
using Foundation.Composition;
using Foundation.Annotations;
using Foundation.Tracking.Web;
using Suite.Client.Tracking.AuraPlatform;
using Suite.Client.Tracking.Gpr;
using Suite.Client.Tracking.Heap;
using Suite.Common.AuraPlatform.Events;
using Suite.Common.Web;

namespace Suite.Client.Tracking
{
    internal sealed class SuiteClientTrackingComponent : AppTrackingComponentBase
    {
        public override void Register (ICompositionRegistrar registrar)
        {
            Check.NotNull (registrar, nameof (registrar));

            // The base registrations run first, before this component adds its own.
            base.Register (registrar);

            registrar.AddComponent<PlatformEventTrackingComponent> ();
            registrar.RegisterSingleton<IHttpResponseConsumer, DummyHttpResponseConsumer> ();
            registrar.RegisterSingleton<IGprEventRecordStoragePathProvider, GprEventRecordStoragePathProvider> ();
            registrar.RegisterSingleton<IHeapEventRecordStoragePathProvider, HeapEventRecordStoragePathProvider> ();
            registrar.RegisterSingleton<IPlatformEventRecordStoragePathProvider, PlatformEventRecordStoragePathProvider> ();
            registrar.AppendContainerScopeService<AppStartTrackingService> ();
        }

        private class DummyHttpResponseConsumer : IHttpResponseConsumer
        {
            /// <summary>
            /// Consume has an empty body, so any response passed to this consumer is discarded.
            /// </summary>
            public void Consume (HttpResponseMessage e) { }
        }
    }
}
