using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition.Containers;
using Foundation.Composition.Registrations;
using SimpleInjector;

namespace Foundation.Composition.SimpleInjector
{
    /// <summary>
    /// Builds composition containers over SimpleInjector.
    /// </summary>
    public sealed class SimpleInjectorCompositor : ICompositor
    {
        public ICompositionContainerBuilder Create(string name)
        {
            return new Builder(this, name, null, null);
        }

        private sealed class Builder : CompositionContainerBuilderBase
        {
            private readonly SimpleInjectorCompositor _compositor;
            private readonly ICompositionRegistrationFilter? _filter;

            public Builder(SimpleInjectorCompositor compositor, string name, CompositionContainerBase? parent, ICompositionRegistrationFilter? filter)
                : base(name, parent)
            {
                _compositor = compositor;
                _filter = filter;
            }

            protected override ICompositionContainer Build(IReadOnlyList<IRegistration> registrations, CompositionContainerOptions options)
            {
                return new Container(_compositor, Path, Parent, _filter, registrations, options);
            }
        }

        private sealed class Container : CompositionContainerBase, ICompositionRegistrationVisitor
        {
            private readonly global::SimpleInjector.Container _container = new global::SimpleInjector.Container();

            /// <summary>The item types of the collections appended to here; an unverified container does not list them yet.</summary>
            private readonly HashSet<Type> _collections = new HashSet<Type>();

            /// <summary>One singleton per implementation type, however many services and collections it is registered for.</summary>
            private readonly Dictionary<Type, Registration> _singletons = new Dictionary<Type, Registration>();

            public Container(SimpleInjectorCompositor compositor, string path, CompositionContainerBase? parent,
                ICompositionRegistrationFilter? filter, IReadOnlyList<IRegistration> registrations, CompositionContainerOptions options)
                : base(compositor, path, parent, filter, registrations, options)
            {
                // A later registration of a service type replaces an earlier one, so component
                // registrations can replace built-in ones visited before them.
                _container.Options.AllowOverridingRegistrations = true;
                // Verification runs only when ValidateOnBuild asks for it.
                _container.Options.EnableAutoVerification = false;
                // Unregistered concrete classes are created on demand, as in the LightInject
                // adapter.
                _container.Options.ResolveUnregisteredConcreteTypes = true;
                // Allows singletons to depend on transients without failing verification.
                _container.Options.SuppressLifestyleMismatchVerification = true;
                // Raised only for types this container cannot resolve itself.
                _container.ResolveUnregisteredType += ResolveFromParent;
                // What the container creates and asks to be initialized is initialized once, as it is created.
                _container.RegisterInitializer<IInitializable>(instance => instance.Initialize());

                foreach (var registration in BuiltInRegistrations.Concat(registrations))
                {
                    registration.Visit(this);
                }

                if (options.ValidateOnBuild)
                {
                    // VerifyOnly checks that every registration can be created without failing on
                    // diagnostic warnings.
                    _container.Verify(VerificationOption.VerifyOnly);
                }

                InitializeScopeServices(OwnInstances(typeof(IContainerScopeService)).Cast<IContainerScopeService>());
            }

            public override object GetInstance(Type serviceType)
            {
                Check.NotNull(serviceType, nameof(serviceType));
                try
                {
                    return _container.GetInstance(serviceType);
                }
                catch (ActivationException exception)
                {
                    throw new CompositionException(exception.Message, exception);
                }
            }

            public override bool IsRegistered(Type serviceType)
            {
                Check.NotNull(serviceType, nameof(serviceType));
                // Matches the exact service type, or any registration sharing the requested type's
                // generic definition.
                return _container.GetCurrentRegistrations().Any(producer => producer.ServiceType == serviceType)
                       || (serviceType.IsGenericType && _container.GetCurrentRegistrations().Any(producer => producer.ServiceType.IsGenericType && producer.ServiceType.GetGenericTypeDefinition() == serviceType.GetGenericTypeDefinition()))
                       || ParentOffers(serviceType);
            }

            public override ICompositionContainerBuilder CreateChild(string name, ICompositionRegistrationFilter parentRegistrationFilter)
            {
                return new Builder((SimpleInjectorCompositor)Compositor, name, this, Check.NotNull(parentRegistrationFilter, nameof(parentRegistrationFilter)));
            }

            protected override void DisposeContainer()
            {
                _container.Dispose();
            }

            protected override async ValueTask DisposeContainerAsync()
            {
                // The container scope is disposed asynchronously first, so its asynchronously
                // disposable instances are disposed that way before the synchronous Dispose.
                await _container.ContainerScope.DisposeScopeAsync().ConfigureAwait(false);
                _container.Dispose();
            }

            protected override IReadOnlyList<object> OwnInstances(Type serviceType)
            {
                // Only collections appended here count. Anything else yields an empty list.
                return _collections.Contains(serviceType)
                    ? _container.GetAllInstances(serviceType).ToList()
                    : (IReadOnlyList<object>)Array.Empty<object>();
            }

            private void ResolveFromParent(object sender, UnregisteredTypeEventArgs e)
            {
                var serviceType = e.UnregisteredServiceType;
                // In a root container the event stays unhandled, so SimpleInjector reports the
                // type as unresolvable.
                if (ParentContainer == null)
                {
                    return;
                }

                // A collection is never forwarded as a single service. If the parent does not
                // offer its items, it stays unresolved.
                if (serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    var itemType = serviceType.GetGenericArguments()[0];
                    if (ParentOffersCollection(itemType))
                    {
                        // The delegate runs on each request, so the parent's items are fetched
                        // anew every time.
                        e.Register(() => CastCollection(itemType, ParentContainer.GetAllInstances(itemType)));
                    }

                    return;
                }

                if (ParentOffers(serviceType))
                {
                    e.Register(() => ParentContainer.GetInstance(serviceType));
                }
            }

            private Registration CreateRegistration(Type implementationType, CompositionLifetime lifetime)
            {
                // Transients get a new registration each call. Singletons share one registration
                // per implementation type across service types and collections.
                if (lifetime != CompositionLifetime.Singleton)
                {
                    return Lifestyle.Transient.CreateRegistration(implementationType, _container);
                }

                if (!_singletons.TryGetValue(implementationType, out var producer))
                {
                    producer = Lifestyle.Singleton.CreateRegistration(implementationType, _container);
                    _singletons.Add(implementationType, producer);
                }

                return producer;
            }

            private static Lifestyle ToLifestyle(CompositionLifetime lifetime)
            {
                return lifetime == CompositionLifetime.Singleton ? Lifestyle.Singleton : Lifestyle.Transient;
            }

            void ICompositionRegistrationVisitor.Visit(TypeRegistration registration)
            {
                // Open generic implementations go through Register, since AddRegistration is given
                // closed registrations only.
                if (registration.ImplementationType.ContainsGenericParameters)
                {
                    foreach (var serviceType in registration.ServiceTypes)
                    {
                        _container.Register(serviceType, registration.ImplementationType, ToLifestyle(registration.Lifetime));
                    }

                    return;
                }

                var producer = CreateRegistration(registration.ImplementationType, registration.Lifetime);
                foreach (var serviceType in registration.ServiceTypes)
                {
                    // The same registration serves every service type, so a singleton is created
                    // once for all of them.
                    _container.AddRegistration(serviceType, producer);
                }
            }

            void ICompositionRegistrationVisitor.Visit(FactoryRegistration registration)
            {
                var creator = registration.InstanceCreator;
                _container.AddRegistration(
                    registration.ServiceType,
                    ToLifestyle(registration.Lifetime).CreateRegistration(registration.ServiceType, () => creator(this), _container));
            }

            void ICompositionRegistrationVisitor.Visit(DecoratorRegistration registration)
            {
                _container.RegisterDecorator(registration.ServiceType, registration.DecoratorType, ToLifestyle(registration.Lifetime));
            }

            void ICompositionRegistrationVisitor.Visit(InstanceRegistration registration)
            {
                var instance = registration.Instance;
                foreach (var serviceType in registration.ServiceTypes)
                {
                    // Singleton lifestyle, so every request returns the one given instance.
                    var producer = Lifestyle.Singleton.CreateRegistration(serviceType, () => instance, _container);
                    producer.SuppressDiagnosticWarning(global::SimpleInjector.Diagnostics.DiagnosticType.DisposableTransientComponent, "Registered instance");
                    _container.AddRegistration(serviceType, producer);
                }
            }

            void ICompositionRegistrationVisitor.Visit(CollectionTypeRegistration registration)
            {
                // Recorded so that OwnInstances looks only at collections appended here.
                _collections.Add(registration.ServiceType);
                _container.Collection.Append(registration.ServiceType, CreateRegistration(registration.ImplementationType, registration.Lifetime));
            }

            void ICompositionRegistrationVisitor.Visit(CollectionInstanceRegistration registration)
            {
                var instance = registration.Instance;
                _collections.Add(registration.ServiceType);
                _container.Collection.Append(registration.ServiceType, Lifestyle.Singleton.CreateRegistration(registration.ServiceType, () => instance, _container));
            }
        }
    }
}
