using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Composition.Containers;
using Foundation.Composition.Registrations;
using ServiceContainer = global::LightInject.ServiceContainer;
using ContainerOptions = global::LightInject.ContainerOptions;
using ILifetime = global::LightInject.ILifetime;
using IServiceFactory = global::LightInject.IServiceFactory;
using PerContainerLifetime = global::LightInject.PerContainerLifetime;
using ServiceRequest = global::LightInject.ServiceRequest;

namespace Foundation.Composition.LightInject
{
    /// <summary>
    /// Builds composition containers over LightInject, with the same rules as the SimpleInjector
    /// adapter: a collection is what was appended to it, unregistered concrete classes are
    /// created on demand, and what a container lacks comes from its parent through the filter.
    /// </summary>
    public sealed class LightInjectCompositor : ICompositor
    {
        public ICompositionContainerBuilder Create(string name)
        {
            return new Builder(this, name, null, null);
        }

        private sealed class Builder : CompositionContainerBuilderBase
        {
            private readonly LightInjectCompositor _compositor;
            private readonly ICompositionRegistrationFilter? _filter;

            public Builder(LightInjectCompositor compositor, string name, CompositionContainerBase? parent, ICompositionRegistrationFilter? filter)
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

        /// <summary>Registrations come only from the components, so no assembly is scanned for composition roots.</summary>
        private sealed class NoAssemblyScanning : global::LightInject.IAssemblyScanner
        {
            public void Scan(Assembly assembly, global::LightInject.IServiceRegistry serviceRegistry, Func<ILifetime> lifetime,
                Func<Type, Type, bool> shouldRegister, Func<Type, Type, string> serviceNameProvider)
            {
            }

            public void Scan(Assembly assembly, global::LightInject.IServiceRegistry serviceRegistry)
            {
            }
        }

        private sealed class Container : CompositionContainerBase, ICompositionRegistrationVisitor
        {
            /// <summary>
            /// Lets RegisterFactoryFor close RegisterFactory&lt;TService&gt; over a service type
            /// known only at run time.
            /// </summary>
            private static readonly MethodInfo RegisterFactoryMethod = typeof(Container).GetMethod(nameof(RegisterFactory), BindingFlags.NonPublic | BindingFlags.Instance)!;

            /// <summary>
            /// With variance off, a collection of a base type never picks up items registered for
            /// derived types, so it holds only what was appended. Only constructors are injected.
            /// </summary>
            private readonly ServiceContainer _container = new ServiceContainer(new ContainerOptions { EnablePropertyInjection = false, EnableVariance = false });

            /// <summary>The service types this container registers, open generic ones as their definitions.</summary>
            private readonly HashSet<Type> _serviceTypes = new HashSet<Type>();

            /// <summary>The names of each collection's items, in the order they were appended.</summary>
            private readonly Dictionary<Type, List<string>> _collections = new Dictionary<Type, List<string>>();

            /// <summary>One singleton per implementation type, however many services and collections it is registered for: the name of its registration.</summary>
            private readonly Dictionary<Type, string> _singletons = new Dictionary<Type, string>();

            /// <summary>
            /// Source of the "#n" names that keep every named registration distinct within this
            /// container.
            /// </summary>
            private int _nameCounter;

            public Container(LightInjectCompositor compositor, string path, CompositionContainerBase? parent,
                ICompositionRegistrationFilter? filter, IReadOnlyList<IRegistration> registrations, CompositionContainerOptions options)
                : base(compositor, path, parent, filter, registrations, options)
            {
                // Without this, LightInject may scan an assembly for composition roots when a
                // service is missing.
                _container.AssemblyScanner = new NoAssemblyScanning();
                // What the container creates and asks to be initialized is initialized once, as it is created.
                _container.Initialize(
                    registration => registration.ImplementingType != null && typeof(IInitializable).IsAssignableFrom(registration.ImplementingType),
                    (_, instance) => ((IInitializable)instance).Initialize());
                // Consulted only for requests LightInject cannot satisfy from its own
                // registrations.
                _container.RegisterFallback(CanResolveUnregistered, ResolveUnregistered);

                // Built-in registrations are visited first, so their collection items come before
                // the components' items.
                foreach (var registration in BuiltInRegistrations.Concat(registrations))
                {
                    registration.Visit(this);
                }

                // A collection resolves to the items appended to it here, or else to the parent's.
                foreach (var itemType in _collections.Keys.Concat(ParentCollectionTypes()).Distinct().ToList())
                {
                    var collectionType = typeof(IEnumerable<>).MakeGenericType(itemType);
                    // Registered after all visits so every appended item is known. It has no
                    // lifetime and an empty name, so each request builds a new list.
                    RegisterFactoryFor(collectionType, _ => CastCollection(itemType, GetAllInstances(itemType)), null, string.Empty);
                }

                // Runs before the scope services are created, so a broken registration fails the
                // build first.
                if (options.ValidateOnBuild)
                {
                    Validate();
                }

                // Only items appended to this container are used, never the parent's.
                InitializeScopeServices(OwnInstances(typeof(IContainerScopeService)).Cast<IContainerScopeService>());
            }

            public override object GetInstance(Type serviceType)
            {
                Check.NotNull(serviceType, nameof(serviceType));
                try
                {
                    // LightInject reports an unresolvable service with InvalidOperationException.
                    return _container.GetInstance(serviceType);
                }
                catch (InvalidOperationException exception)
                {
                    // The message is kept so callers see LightInject's reason under the
                    // composition exception type.
                    throw new CompositionException(exception.Message, exception);
                }
            }

            public override bool IsRegistered(Type serviceType)
            {
                Check.NotNull(serviceType, nameof(serviceType));
                // Answers from the recorded types rather than from LightInject. A closed generic
                // counts as registered when its open definition was registered.
                return _serviceTypes.Contains(serviceType)
                       || (serviceType.IsGenericType && _serviceTypes.Contains(serviceType.GetGenericTypeDefinition()))
                       || ParentOffers(serviceType);
            }

            public override ICompositionContainerBuilder CreateChild(string name, ICompositionRegistrationFilter parentRegistrationFilter)
            {
                return new Builder((LightInjectCompositor)Compositor, name, this, Check.NotNull(parentRegistrationFilter, nameof(parentRegistrationFilter)));
            }

            protected override void DisposeContainer()
            {
                _container.Dispose();
            }

            /// <summary>Resolves every registered closed service once, as SimpleInjector's verification does.</summary>
            private void Validate()
            {
                // Open generic definitions cannot be resolved, so only closed types are tried.
                foreach (var serviceType in _serviceTypes.Where(type => !type.ContainsGenericParameters).ToList())
                {
                    GetInstance(serviceType);
                }

                foreach (var itemType in _collections.Keys.ToList())
                {
                    // Resolves each appended item by name, so a broken item fails validation as
                    // well.
                    OwnInstances(itemType);
                }
            }

            protected override IReadOnlyList<object> OwnInstances(Type serviceType)
            {
                // A type with nothing appended here yields an empty list, even when the parent has
                // items for it.
                if (!_collections.TryGetValue(serviceType, out var names))
                {
                    return Array.Empty<object>();
                }

                try
                {
                    // Items come back in append order, each resolved under its own name.
                    return names.Select(name => _container.GetInstance(serviceType, name)).ToList();
                }
                catch (InvalidOperationException exception)
                {
                    throw new CompositionException(exception.Message, exception);
                }
            }

            private IEnumerable<Type> ParentCollectionTypes()
            {
                // Walks every ancestor, not only the direct parent. The walk stops at an ancestor
                // whose Parent is not a CompositionContainerBase. A type found more than once is
                // removed by the caller's Distinct.
                for (var ancestor = ParentContainer; ancestor != null; ancestor = ancestor.Parent as CompositionContainerBase)
                {
                    foreach (var registration in ancestor.Registrations)
                    {
                        switch (registration)
                        {
                            case CollectionTypeRegistration typeRegistration when ParentOffersCollection(typeRegistration.ServiceType):
                                yield return typeRegistration.ServiceType;
                                break;
                            case CollectionInstanceRegistration instanceRegistration when ParentOffersCollection(instanceRegistration.ServiceType):
                                yield return instanceRegistration.ServiceType;
                                break;
                        }
                    }
                }
            }

            /// <summary>What the parent offers, and concrete classes no one registered.</summary>
            private bool CanResolveUnregistered(Type serviceType, string serviceName)
            {
                // Named requests are never handled here, because the "#n" names exist only for
                // this container's own registrations.
                return string.IsNullOrEmpty(serviceName)
                       && (ParentOffers(serviceType) || IsConcrete(serviceType));
            }

            private object ResolveUnregistered(ServiceRequest request)
            {
                var serviceType = request.ServiceType;
                // The parent is asked first, so a concrete type it offers is taken from it rather
                // than built again here.
                return ParentOffers(serviceType)
                    ? ParentContainer!.GetInstance(serviceType)
                    : Construct(serviceType);
            }

            /// <summary>
            /// Creates an unregistered concrete class through its constructor with the most
            /// parameters, each resolved from this container, as a transient.
            /// </summary>
            private object Construct(Type type)
            {
                // When several constructors have the most parameters, the first one
                // GetConstructors returns is used.
                var constructor = type.GetConstructors().OrderByDescending(candidate => candidate.GetParameters().Length).FirstOrDefault()
                                  ?? throw new CompositionException($"No public constructor to create {type}.");
                // Each argument goes through GetInstance, so it can itself come from the parent or
                // be constructed here.
                var arguments = constructor.GetParameters().Select(parameter => GetInstance(parameter.ParameterType)).ToArray();
                // Created outside LightInject, so the Initialize hook set up in the constructor
                // does not run, and Initialize is called on the next line instead.
                var instance = constructor.Invoke(arguments);
                (instance as IInitializable)?.Initialize();
                return instance;
            }

            private static bool IsConcrete(Type type)
            {
                // Strings and delegates are left to explicit registrations.
                return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
                       && !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string);
            }

            private static ILifetime? ToLifetime(CompositionLifetime lifetime)
            {
                // A null lifetime gives LightInject's default, which is a new instance per
                // request.
                return lifetime == CompositionLifetime.Singleton ? new PerContainerLifetime() : null;
            }

            /// <summary>
            /// Produces "#1", "#2" and so on. The invariant culture keeps the digits unlocalized.
            /// </summary>
            private string NextName() => "#" + (++_nameCounter).ToString(System.Globalization.CultureInfo.InvariantCulture);

            private void AddServiceType(Type serviceType)
            {
                // Open generic service types are stored as their definitions so IsRegistered can
                // match closed requests against them.
                _serviceTypes.Add(serviceType.ContainsGenericParameters ? serviceType.GetGenericTypeDefinition() : serviceType);
            }

            private void AddCollectionItem(Type serviceType, string name)
            {
                if (!_collections.TryGetValue(serviceType, out var names))
                {
                    _collections[serviceType] = names = new List<string>();
                }

                names.Add(name);
                // Records IEnumerable<T> too, so IsRegistered and Validate see the collection.
                _serviceTypes.Add(typeof(IEnumerable<>).MakeGenericType(serviceType));
            }

            /// <summary>Registers a delegate under the closed service type it is typed for.</summary>
            private void RegisterFactoryFor(Type serviceType, Func<IServiceFactory, object> creator, ILifetime? lifetime, string name)
            {
                // The closed method registers under serviceType itself rather than under object.
                RegisterFactoryMethod.MakeGenericMethod(serviceType).Invoke(this, new object?[] { creator, lifetime, name });
            }

            private void RegisterFactory<TService>(Func<IServiceFactory, object> creator, ILifetime? lifetime, string name)
            {
                // If creator returns an object of the wrong type, the cast throws when the service
                // is resolved.
                _container.Register(factory => (TService)creator(factory), name, lifetime);
            }

            /// <summary>Registers the implementation under its own name, once per type for a singleton.</summary>
            private string RegisterImplementation(Type implementationType, CompositionLifetime lifetime)
            {
                // A later singleton registration of the same implementation reuses the earlier
                // name, so one instance serves all of them. Transients get a new name each time.
                if (lifetime == CompositionLifetime.Singleton && _singletons.TryGetValue(implementationType, out var name))
                {
                    return name;
                }

                name = NextName();
                _container.Register(implementationType, implementationType, name, ToLifetime(lifetime));
                if (lifetime == CompositionLifetime.Singleton)
                {
                    _singletons.Add(implementationType, name);
                }

                return name;
            }

            void ICompositionRegistrationVisitor.Visit(TypeRegistration registration)
            {
                var lifetime = registration.Lifetime;
                // For open generics each service type gets its own registration, so a singleton is
                // not shared across those service types.
                if (registration.ImplementationType.ContainsGenericParameters
                    || (registration.ServiceTypes.Count == 1 && lifetime != CompositionLifetime.Singleton))
                {
                    foreach (var serviceType in registration.ServiceTypes)
                    {
                        _container.Register(serviceType, registration.ImplementationType, ToLifetime(lifetime));
                        AddServiceType(serviceType);
                    }

                    return;
                }

                // Several service types, and a singleton's other registrations, share one instance of the
                // implementation: it is registered under its own name, and each service type resolves that registration.
                var implementationType = registration.ImplementationType;
                var implementationName = RegisterImplementation(implementationType, lifetime);
                foreach (var serviceType in registration.ServiceTypes)
                {
                    // This forwarding registration has no lifetime of its own. The lifetime sits
                    // on the named implementation registration.
                    RegisterFactoryFor(serviceType, factory => factory.GetInstance(implementationType, implementationName), null, string.Empty);
                    AddServiceType(serviceType);
                }
            }

            void ICompositionRegistrationVisitor.Visit(FactoryRegistration registration)
            {
                var creator = registration.InstanceCreator;
                // The creator receives this composition container, so what it resolves also
                // reaches the parent fallback.
                RegisterFactoryFor(registration.ServiceType, _ => creator(this), ToLifetime(registration.Lifetime), string.Empty);
                AddServiceType(registration.ServiceType);
            }

            void ICompositionRegistrationVisitor.Visit(DecoratorRegistration registration)
            {
                _container.Decorate(registration.ServiceType, registration.DecoratorType);
            }

            void ICompositionRegistrationVisitor.Visit(InstanceRegistration registration)
            {
                // Registered as a delegate so that disposing the container leaves the instance to its owner.
                var instance = registration.Instance;
                foreach (var serviceType in registration.ServiceTypes)
                {
                    // Every service type returns the same instance.
                    RegisterFactoryFor(serviceType, _ => instance, null, string.Empty);
                    AddServiceType(serviceType);
                }
            }

            void ICompositionRegistrationVisitor.Visit(CollectionTypeRegistration registration)
            {
                // A new name per item, so appending the same implementation twice gives two items.
                var name = NextName();
                var implementationType = registration.ImplementationType;
                // A closed singleton shares its instance with any other singleton registration of
                // the same implementation type.
                if (registration.Lifetime == CompositionLifetime.Singleton && !implementationType.ContainsGenericParameters)
                {
                    var implementationName = RegisterImplementation(implementationType, registration.Lifetime);
                    RegisterFactoryFor(registration.ServiceType, factory => factory.GetInstance(implementationType, implementationName), null, name);
                }
                else
                {
                    _container.Register(registration.ServiceType, implementationType, name, ToLifetime(registration.Lifetime));
                }

                AddCollectionItem(registration.ServiceType, name);
            }

            void ICompositionRegistrationVisitor.Visit(CollectionInstanceRegistration registration)
            {
                var name = NextName();
                var instance = registration.Instance;
                RegisterFactoryFor(registration.ServiceType, _ => instance, null, name);
                AddCollectionItem(registration.ServiceType, name);
            }
        }
    }
}
