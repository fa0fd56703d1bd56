using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Composition.Registrations;

namespace Foundation.Composition.Containers
{
    /// <summary>
    /// What every container adapter shares: the components' registrations, the node tree, the
    /// parent fall-back through the registration filter, and the container scope services.
    /// </summary>
    internal abstract class CompositionContainerBase : ICompositionContainer
    {
        private readonly ICompositionRegistrationFilter? _parentRegistrationFilter;
        private IContainerScopeService[] _scopeServices = Array.Empty<IContainerScopeService>();
        private bool _disposed;

        protected CompositionContainerBase(
            ICompositor compositor,
            string path,
            CompositionContainerBase? parent,
            ICompositionRegistrationFilter? parentRegistrationFilter,
            IReadOnlyList<IRegistration> registrations,
            CompositionContainerOptions options)
        {
            Compositor = compositor;
            Path = path;
            ParentContainer = parent;
            _parentRegistrationFilter = parentRegistrationFilter;
            Registrations = registrations;
            Options = options;
        }

        public string Path { get; }

        public ICompositionNode? Parent => ParentContainer;

        public IEnumerable<IRegistration> Registrations { get; }

        public CompositionContainerOptions Options { get; }

        protected ICompositor Compositor { get; }

        protected CompositionContainerBase? ParentContainer { get; }

        /// <summary>The implicit services every container offers about itself.</summary>
        protected IEnumerable<IRegistration> BuiltInRegistrations => new IRegistration[]
        {
            new InstanceRegistration(new[] { typeof(ICompositionNode), typeof(IServiceRegistry) }, this, false),
            new InstanceRegistration(new[] { typeof(ICompositor) }, Compositor, false),
            new TypeRegistration(new[] { typeof(IFactory<>) }, typeof(Factory<>), CompositionLifetime.Transient, false),
            new TypeRegistration(new[] { typeof(ISingletonFactory<>) }, typeof(SingletonFactory<>), CompositionLifetime.Singleton, false),
        };

        public abstract object GetInstance(Type serviceType);

        /// <summary>The container's own collection when it has one, else the parent's.</summary>
        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            Check.NotNull(serviceType, nameof(serviceType));
            var own = OwnInstances(serviceType);
            return own.Count > 0 || !ParentOffersCollection(serviceType)
                ? own
                : ParentContainer!.GetAllInstances(serviceType);
        }

        /// <summary>The items this container itself holds for the collection of serviceType.</summary>
        protected abstract IReadOnlyList<object> OwnInstances(Type serviceType);

        public abstract bool IsRegistered(Type serviceType);

        public abstract ICompositionContainerBuilder CreateChild(string name, ICompositionRegistrationFilter parentRegistrationFilter);

        /// <summary>Whether the parent chain resolves the service for this container.</summary>
        protected bool ParentOffers(Type serviceType)
        {
            if (ParentContainer == null || !ParentContainer.IsRegistered(serviceType))
            {
                return false;
            }

            var registration = ParentContainer.FindRegistration(serviceType);
            return registration == null || _parentRegistrationFilter == null || _parentRegistrationFilter.Filter(registration);
        }

        protected bool ParentOffersCollection(Type serviceType)
        {
            return ParentContainer != null && ParentOffers(typeof(IEnumerable<>).MakeGenericType(serviceType));
        }

        /// <summary>The items as an array of the item type, the form a collection is injected in.</summary>
        protected static object CastCollection(Type itemType, IEnumerable<object> items)
        {
            var list = items.ToList();
            var array = Array.CreateInstance(itemType, list.Count);
            for (var index = 0; index < list.Count; index++)
            {
                array.SetValue(list[index], index);
            }

            return array;
        }

        private ICompositionRegistration? FindRegistration(Type serviceType)
        {
            return Registrations.SelectMany(registration => registration.AsCompositionRegistrations())
                       .FirstOrDefault(registration => registration.ServiceType == serviceType)
                   ?? ParentContainer?.FindRegistration(serviceType);
        }

        /// <summary>Runs after the container is built: initializes its own scope services.</summary>
        protected void InitializeScopeServices(IEnumerable<IContainerScopeService> scopeServices)
        {
            _scopeServices = scopeServices.ToArray();
            if (!Options.InitializeModuleScopeServices)
            {
                return;
            }

            foreach (var scopeService in _scopeServices)
            {
                scopeService.Initialize();
            }
        }

        protected abstract void DisposeContainer();

        /// <summary>
        /// Disposes the container on the asynchronous path, where instances that are only
        /// asynchronously disposable can go too.
        /// </summary>
        protected virtual ValueTask DisposeContainerAsync()
        {
            DisposeContainer();
            return default;
        }

        /// <summary>
        /// Prioritized scope services go first, lowest number first, then the rest in reverse order
        /// of registration; the container itself goes last.
        /// </summary>
        private IEnumerable<IContainerScopeService> ScopeServicesInDisposalOrder =>
            _scopeServices.OfType<IPrioritizedContainerScopeService>().OrderBy(service => service.Priority)
                .Concat(_scopeServices.Where(service => !(service is IPrioritizedContainerScopeService)).Reverse());

        public async ValueTask DisposeAsync()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            foreach (var scopeService in ScopeServicesInDisposalOrder)
            {
                if (scopeService is IAsyncDisposable asyncDisposable)
                {
                    await asyncDisposable.DisposeAsync().ConfigureAwait(false);
                }
                else
                {
                    (scopeService as IDisposable)?.Dispose();
                }
            }

            await DisposeContainerAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            foreach (var scopeService in ScopeServicesInDisposalOrder)
            {
                if (scopeService is IDisposable disposable)
                {
                    disposable.Dispose();
                }
                else
                {
                    (scopeService as IAsyncDisposable)?.DisposeAsync().AsTask().GetAwaiter().GetResult();
                }
            }

            DisposeContainer();
        }

        public override string ToString() => Path;
    }
}
