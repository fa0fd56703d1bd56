/*
 * Registers the client-side RPC services with a composition registrar: the channel factory, the
 * callback channel and observable, service communication, fault detail extraction and
 * interceptors. The service management contract is exposed as a Castle DynamicProxy interface
 * proxy with no target, so every call on it runs only through the interceptors passed to the
 * proxy. Derived classes can swap the factory, callback and contract types through virtual
 * properties. They can add interceptor types and extra registrations through the two virtual
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Rpc.Client.Communication;
using Foundation.Rpc.Client.Internal;
using Foundation.Rpc.Client.Internal.Interception;
using Foundation.Rpc.Communication;

namespace Foundation.Rpc.Client
{
    /// <summary>
    /// Common setup for WCF clients.
    /// </summary>
    public abstract partial class RpcClientComponent : ICompositionComponent
    {
        /// <summary>
        /// Registration runs in a fixed order, with the built-in parts first and the OnRegister
        /// hook last, so a derived class sees the defaults already in place when its own
        /// registrations run.
        /// </summary>
        public void Register(ICompositionRegistrar registrar)
        {
            // Rejects a null registrar before anything is registered.
            Check.NotNull(registrar, nameof(registrar));

            // === common
            // configure WCF channel factory object.
            registrar.RegisterSingleton(typeof(IChannelFactory), ChannelFactoryType, false);

            // configure callback channel helper type (that is hooked via [CallbackContract] attribute)
            registrar.RegisterInstance<ICallbackChannelTypeResolver>(
                new CallbackChannelTypeResolver(CallbackChannelType));

            // register callback channel support via specialized actor and observable
            registrar.RegisterSingleton(new[]
                                            {
                                                typeof(ICallbackChannel), typeof(ICallbackRecipient),
                                                typeof(ICallbackEvents)
                                            }, CallbackChannelType, false);
            // One CallbackObservable singleton serves both the observable and its error interface.
            registrar.RegisterSingleton(new[] { typeof(ICallbackObservable), typeof(ICallbackObservableError) },
                                        typeof(CallbackObservable), false);
            // The decorator is registered after the ICallbackObservable service it wraps.
            registrar.RegisterSingletonDecorator<ICallbackObservable, CallbackObservableDecorator>();

            // RPC service communication
            registrar.RegisterSingleton(new[]
                                            {
                                                typeof(IServiceCommunication), typeof(IServiceCommunicationInternal),
                                                typeof(IEstablishedChannelProvider)
                                            },
                                        typeof(ServiceCommunication), false);

            registrar.RegisterSingleton<ICommandQueryHandlerComponentAvailability, CommandQueryHandlerComponentAvailability>();

            registrar.AddComponent<GeneralTransportComponent>();

            // fault detail exception support
            registrar.RegisterSingleton<IFaultDetailExtractor, FaultDetailExtractor>();
            registrar.RegisterSingleton<FaultDetailExceptionCatalog>();
            // Derived-class interceptor types come first, followed by the nine built-in ones.
            // ToArray runs the lazy iterators once so the loop works on a fixed list.
            var interceptorTypes = ProvideInterceptorTypes().Concat(builtinInterceptorTypes()).ToArray();
            foreach (var type in interceptorTypes)
            {
                // Each interceptor is registered as a singleton under its own concrete type, so it
                // can be resolved by that type.
                registrar.RegisterSingleton(type, type);
            }
            registrar.RegisterPluginCatalog<IFaultDetailAssemblyCatalog>();

            // === ServiceManagement setup
            var proxyGenerator = new Castle.DynamicProxy.ProxyGenerator();

            // use castle DynamicProxy to create ServiceManagement proxies
            // (using interception technique)
            registrar.RegisterSingleton(ServiceManagementType,
                                        registry =>
                                        proxyGenerator.CreateInterfaceProxyWithoutTarget(ServiceManagementType,
                                                                                         createAllInterceptors(
                                                                                             registry).ToArray()));

            // The command/query channel is not a separate object: it resolves the service
            // management proxy and casts it. The cast throws an InvalidCastException at resolution
            // if ServiceManagementType does not implement ICommandQueryChannel. The proxy factory
            // above captures the one ProxyGenerator created in this call and builds the proxy from
            // the interceptors that createAllInterceptors returns for the registry.
            registrar.RegisterSingleton<ICommandQueryChannel>(registry => (ICommandQueryChannel)registry.GetInstance(ServiceManagementType));

            // Runs last so a derived class can add to, or build on, everything registered above.
            OnRegister(registrar);
        }

        /// <summary>
        /// Hook for derived classes to add interceptor types; by default it adds none.
        /// </summary>
        protected virtual IEnumerable<Type> ProvideInterceptorTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Derive from this type to setup additional component registration parts.
        /// </summary>
        /// <param name="registrar"></param>
        protected virtual void OnRegister(ICompositionRegistrar registrar)
        {
        }

        /// <summary>
        /// Type of the concrete <see cref="IServiceManagement"/> interface.
        /// </summary>
        protected virtual Type ServiceManagementType { get { return typeof(IServiceManagement); } }

        /// <summary>
        /// Type of the channel factory to use for WCF communication.
        /// </summary>
        protected virtual Type ChannelFactoryType { get { return typeof(ChannelFactory); } }

        /// <summary>
        /// Type of the callback channel type to use.
        /// </summary>
        protected virtual Type CallbackChannelType { get { return typeof(CallbackChannel); } }

        /// <summary>
        /// The nine built-in interceptor types are yielded lazily in this fixed order, which is
        /// also the order in which Register registers them.
        /// </summary>
        internal static IEnumerable<Type> builtinInterceptorTypes()
        {
            yield return typeof(WaitForAsyncInvocationsInterceptor);
            yield return typeof(AggregateExceptionUnwrapInterceptor);
            yield return typeof(ServiceManagementDeadlockAsyncInterceptor);
            yield return typeof(UnpackFaultExceptionAsyncInterceptor);
            yield return typeof(CommunicationErrorLoggingAsyncInterceptor);
            yield return typeof(ServiceManagementCommunicationErrorAsyncInterceptor);
            yield return typeof(ServiceManagementInterceptor);
            yield return typeof(ServiceManagementEventSubscriptionInterceptor);
            yield return typeof(NullInterceptor);
        }

        /// <summary>
        /// Holds the callback channel type captured once during Register, so it reports the same
        /// type that the callback channel registration uses.
        /// </summary>
        private class CallbackChannelTypeResolver : ICallbackChannelTypeResolver
        {
            public CallbackChannelTypeResolver(Type callbackChannelType)
            {
                CallbackChannelType = callbackChannelType;
            }

            public Type CallbackChannelType { get; }
        }
    }
}
