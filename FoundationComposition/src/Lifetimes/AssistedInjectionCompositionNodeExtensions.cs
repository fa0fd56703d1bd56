/*
 * Resolves a service from a composition node with extra caller-supplied instances. It finds the
 * service's registration by searching the node and then each ancestor, and refuses singletons. It
 * then builds a child container holding the explicit instances plus the node's own all-transient
 * registrations, and resolves the service from that container. Disposal of the container is handed
 * to the lifetime strategy as an unload action tied to the returned service, so the container
 * lives as long as the service does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Registrations;

namespace Foundation.Composition.Lifetimes
{
    public static class AssistedInjectionCompositionNodeExtensions
    {
        public static TService GetInstance<TService>(
            this ICompositionNode compositionNode,
            ILifetimeStrategy<TService> lifetimeStrategy,
            IEnumerable<ExplicitDependency> dependencies)
            where TService : class
        {
            Check.NotNull(compositionNode, nameof(compositionNode));
            Check.NotNull(lifetimeStrategy, nameof(lifetimeStrategy));

            // Null here means neither this node nor any ancestor has a registration whose service
            // type is exactly TService.
            ICompositionRegistration registration = FindRegistration<TService>(compositionNode);
            if (registration == null)
            {
                throw new InvalidOperationException(
                    "Can't find registration for node " + compositionNode.Path + " and service type " + typeof(TService).Name + ".");
            }

            // Only transient registrations are copied into the child container below; a singleton
            // stays shared from the parent, where the explicit dependencies could not reach it.
            if (registration.Lifetime == CompositionLifetime.Singleton)
            {
                throw new InvalidOperationException(
                    "Singleton service type " + typeof(TService).Name + " of node " + compositionNode.Path + " can't be resolved via GetInstance(). Use new() instead.");
            }

            // The child is named after the service type, and the dependencies are enumerated only
            // when the child container is built.
            ICompositionContainer container = compositionNode.CreateChildContainer(typeof(TService).Name, dependencies);
            var service = container.GetInstance<TService>();

            // Disposing the container right after resolving would tear down the service's
            // transient dependencies while the service is still in use, so disposal waits until
            // the strategy runs this action.
            lifetimeStrategy.RegisterUnloadAction(service, async () => { await container.DisposeAsync().ConfigureAwait(false); });

            return service;
        }

        public static TService GetInstance<TService>(
            this ICompositionNode compositionNode,
            ILifetimeStrategy<TService> lifetimeStrategy,
            ExplicitDependency firstDependency,
            params ExplicitDependency[] dependencies)
            where TService : class
        {
            // For example, GetInstance(strategy, a, b, c) passes a, b, c in that order, so at
            // least one dependency is always supplied.
            return GetInstance(compositionNode, lifetimeStrategy, dependencies.Prepend(firstDependency));
        }

        internal static ICompositionRegistration FindRegistration<TService>(this ICompositionNode compositionNode)
            where TService : class
        {
            // Each IRegistration expands to one composition registration per service type, and
            // only exact type equality matches, so a registration of a base type or interface is
            // not found for TService.
            ICompositionRegistration result =
                compositionNode.Registrations.SelectMany(registration => registration.AsCompositionRegistrations())
                    .FirstOrDefault(registration => registration.ServiceType == typeof(TService));

            if (result == null && compositionNode.Parent != null)
            {
                return FindRegistration<TService>(compositionNode.Parent);
            }

            return result;
        }

        private static ICompositionContainer CreateChildContainer(this ICompositionNode compositionNode, string containerName,
            IEnumerable<ExplicitDependency> dependencies)
        {
            Check.NotNull(compositionNode, nameof(compositionNode));

            // A registration is copied only if every one of its expansions is transient, so
            // instance registrations, which always expand as singletons, are never copied. Where
            // is lazy and is evaluated inside the component below while the child is built.
            IEnumerable<IRegistration> usedRegistrations = compositionNode.Registrations
                .Where(registration => registration.AsCompositionRegistrations().All(compositionRegistration => compositionRegistration.Lifetime == CompositionLifetime.Transient));

            return compositionNode.CreateChild(containerName).WithOptions(new CompositionContainerOptionsBuilder
                {
                    ValidateOnBuild = false
                }).AddComponent(CompositionComponent.Create(registrar =>
                {
                    // Pass explicit instance dependencies to new child container
                    foreach (ExplicitDependency dependency in dependencies)
                    {
                        // Each dependency's own override flag is passed through with its type and
                        // value.
                        registrar.RegisterInstance(dependency.ServiceType, dependency.Value, dependency.CanOverrideRegistration);
                    }
                })).AddComponent(CompositionComponent.Create(registrar =>
                {
                    // Pass current used registrations to new child container
                    foreach (IRegistration registration in usedRegistrations)
                    {
                        registrar.Register(registration);
                    }
                })).Build();
        }
    }
}
