/*
 * Typed and single-type convenience overloads over ICompositionRegistrar that check their
 * arguments with Check.NotNull and forward to the registrar's core methods. Generic arguments
 * become Type objects, and single service types are wrapped into one-element arrays, so type-based
 * singleton, transient and instance registrations end in an array-taking registrar call. Factory
 * overloads instead adapt the delegate to the registrar's Type-keyed factory method. Decorator and
 * collection registrations pass canDuplicateRegistration to the registrar and run through
 * TryOrFail, where throwOnDuplicate decides whether a DuplicateRegistrationException reaches the
 * caller. Component methods let each ICompositionComponent register itself, then hand the
 * registrar back for chaining.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Composition
{
    /// <summary>
    /// Provides extension methods for <see cref="ICompositionRegistrar" />.
    /// </summary>
    public static class CompositionRegistrarExtensions
    {
        /// <summary>
        /// Registers a concrete class as its own service by going through the Type-based overload
        /// further down, which wraps the single service type in an array.
        /// </summary>
        public static void RegisterSingleton<TConcrete>(
                this ICompositionRegistrar registrar,
                bool canOverrideRegistration = false)
            where TConcrete : class
        {
            Check.NotNull(registrar, nameof(registrar));

            RegisterSingleton(
                registrar,
                typeof(TConcrete),
                typeof(TConcrete),
                canOverrideRegistration);
        }

        /// <summary>
        /// Maps TService to TImplementation, and the constraint TImplementation : TService is
        /// enforced at compile time. The Type-based overload has no such check, since nothing in it
        /// ties the two types together.
        /// </summary>
        public static void RegisterSingleton<TService, TImplementation>(
                this ICompositionRegistrar registrar,
                bool canOverrideRegistration = false)
            where TService : class
            where TImplementation : class, TService
        {
            Check.NotNull(registrar, nameof(registrar));

            RegisterSingleton(
                registrar,
                typeof(TService),
                typeof(TImplementation),
                canOverrideRegistration);
        }

        /// <summary>
        /// Registers one implementation under TService and one more service type given at run time.
        /// </summary>
        public static void RegisterSingleton<TService, TImplementation>(
                this ICompositionRegistrar registrar,
                Type additionalServiceType,
                bool canOverrideRegistration = false)
            where TService : class
            where TImplementation : class, TService
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(additionalServiceType, nameof(additionalServiceType));

            // Builds a two-element service array, both entries served by TImplementation: TService
            // = IFoo with additionalServiceType = typeof(IBar) gives { IFoo, IBar }. Unlike the
            // generic multi-service overloads, nothing here checks at compile time that
            // TImplementation implements the additional type.
            registrar.RegisterSingleton(new[] { typeof(TService), additionalServiceType }, typeof(TImplementation), canOverrideRegistration);
        }

        /// <summary>
        /// Registers one implementation under two service types in a single registrar call, with
        /// TService1 placed before TService2 in the array.
        /// </summary>
        public static void RegisterSingleton<TService1, TService2, TImplementation>(
                this ICompositionRegistrar registrar,
                bool canOverrideRegistration = false)
            where TService1 : class
            where TService2 : class
            where TImplementation : class, TService2, TService1
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton(
                new[] { typeof(TService1), typeof(TService2) },
                typeof(TImplementation),
                canOverrideRegistration);
        }

        /// <summary>
        /// Three-service variant, in which all three services go to the registrar as one array in
        /// declaration order rather than as three separate registrations.
        /// </summary>
        public static void RegisterSingleton<TService1, TService2, TService3, TImplementation>(
                this ICompositionRegistrar registrar,
                bool canOverrideRegistration = false)
            where TService1 : class
            where TService2 : class
            where TService3 : class
            where TImplementation : class, TService3, TService2, TService1
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton(
                new[] { typeof(TService1), typeof(TService2), typeof(TService3) },
                typeof(TImplementation),
                canOverrideRegistration);
        }

        /// <summary>
        /// Adapts a parameterless factory: the lambda ignores the registry argument the registrar
        /// supplies, so this factory cannot resolve other services; the IServiceRegistry overload
        /// below allows that.
        /// </summary>
        public static void RegisterSingleton<TService>(
                this ICompositionRegistrar registrar,
                Func<TService> instanceFactory,
                bool canOverrideRegistration = false)
            where TService : class
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(instanceFactory, nameof(instanceFactory));

            registrar.RegisterSingleton(
                typeof(TService),
                registry => instanceFactory(),
                canOverrideRegistration);
        }

        public static void RegisterSingleton<TService>(
                this ICompositionRegistrar registrar,
                Func<IServiceRegistry, TService> instanceFactory,
                bool canOverrideRegistration = false)
            where TService : class
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(instanceFactory, nameof(instanceFactory));

            // The typed factory is wrapped in a new lambda so it fits the registrar's factory
            // method, which receives the service type as a Type rather than as a generic argument.
            registrar.RegisterSingleton(
                typeof(TService),
                registry => instanceFactory(registry),
                canOverrideRegistration);
        }

        /// <summary>
        /// Run-time counterpart of the generic overloads and also the target of
        /// RegisterSingleton&lt;TConcrete&gt;, so a change here affects both.
        /// </summary>
        public static void RegisterSingleton(
                this ICompositionRegistrar registrar,
                Type serviceType,
                Type implementationType,
                bool canOverrideRegistration = false)
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(implementationType, nameof(implementationType));

            registrar.RegisterSingleton(
                new[] { serviceType },
                implementationType,
                canOverrideRegistration);
        }

        /// <summary>
        /// The service type comes from TService, not from the instance's run-time type, so passing
        /// a derived object registers it under the declared type.
        /// </summary>
        public static void RegisterInstance<TService>(
                this ICompositionRegistrar registrar,
                TService instance,
                bool canOverrideRegistration = false)
            where TService : class
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(instance, nameof(instance));

            RegisterInstance(registrar, typeof(TService), (object)instance, canOverrideRegistration);
        }

        /// <summary>
        /// Registers an existing object under exactly one service type by wrapping that type in a
        /// one-element array.
        /// </summary>
        public static void RegisterInstance(
                this ICompositionRegistrar registrar,
                Type serviceType,
                object instance,
                bool canOverrideRegistration = false)
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(instance, nameof(instance));

            registrar.RegisterInstance(new[] { serviceType }, instance, canOverrideRegistration);
        }

        /// <summary>
        /// canDuplicateRegistration is handed to the registrar, while throwOnDuplicate only decides
        /// whether TryOrFail swallows a DuplicateRegistrationException raised by that call.
        /// </summary>
        public static void RegisterSingletonDecorator<TService, TDecorator>(
                this ICompositionRegistrar registrar,
                bool canDuplicateRegistration = false,
                bool throwOnDuplicate = true)
            where TService : class
            where TDecorator : class, TService
        {
            Check.NotNull(registrar, nameof(registrar));

            TryOrFail(
                () => registrar.RegisterSingletonDecorator(
                    typeof(TService),
                    typeof(TDecorator),
                    canDuplicateRegistration),
                throwOnDuplicate);
        }

        public static void AppendToSingletonCollection<TService>(
                this ICompositionRegistrar registrar,
                Type[] implementationTypes,
                bool canDuplicateRegistration = false,
                bool throwOnDuplicate = true)
            where TService : class
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(implementationTypes, nameof(implementationTypes));

            // Each implementation is appended in its own TryOrFail call. With throwOnDuplicate
            // false, a duplicate is skipped and the loop continues. With it true, the first
            // duplicate stops the loop, and types appended before it stay registered. An empty
            // array appends nothing.
            foreach (Type implementationType in implementationTypes)
                TryOrFail(
                    () => registrar.AppendToSingletonCollection(
                        typeof(TService),
                        implementationType,
                        canDuplicateRegistration),
                    throwOnDuplicate);
        }

        public static void AppendToSingletonCollection<TService>(
                this ICompositionRegistrar registrar,
                Type implementationType,
                bool canDuplicateRegistration = false,
                bool throwOnDuplicate = true)
            where TService : class
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(implementationType, nameof(implementationType));

            TryOrFail(
                () => registrar.AppendToSingletonCollection(
                    typeof(TService),
                    implementationType,
                    canDuplicateRegistration),
                throwOnDuplicate);
        }

        public static void AppendToSingletonCollection<TService>(
                this ICompositionRegistrar registrar,
                TService instance,
                bool canDuplicateRegistration = false,
                bool throwOnDuplicate = true)
            where TService : class
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(instance, nameof(instance));

            // The cast to object binds the call to the registrar's instance-taking overload rather
            // than the one taking an implementation Type, even when TService is Type itself.
            TryOrFail(
                () => registrar.AppendToSingletonCollection(
                    typeof(TService),
                    (object)instance,
                    canDuplicateRegistration),
                throwOnDuplicate);
        }

        /// <summary>
        /// Generic form of the single-type append, which AppendContainerScopeService also relies
        /// on.
        /// </summary>
        public static void AppendToSingletonCollection<TService, TImplementation>(
                this ICompositionRegistrar registrar,
                bool canDuplicateRegistration = false,
                bool throwOnDuplicate = true)
            where TService : class
            where TImplementation : class, TService
        {
            Check.NotNull(registrar, nameof(registrar));

            TryOrFail(
                () => registrar.AppendToSingletonCollection(
                    typeof(TService),
                    typeof(TImplementation),
                    canDuplicateRegistration),
                throwOnDuplicate);
        }

        /// <summary>
        /// Mirrors the singleton overloads, ending in the registrar's array-taking
        /// RegisterTransient with a one-element service array.
        /// </summary>
        public static void RegisterTransient<TService, TImplementation>(
                this ICompositionRegistrar registrar,
                bool canOverrideRegistration = false)
            where TService : class
            where TImplementation : class, TService
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterTransient(
                new[] { typeof(TService) },
                typeof(TImplementation),
                canOverrideRegistration);
        }

        public static void RegisterTransient(
                this ICompositionRegistrar registrar,
                Type serviceType,
                Type implementationType,
                bool canOverrideRegistration = false)
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(implementationType, nameof(implementationType));

            registrar.RegisterTransient(
                new[] { serviceType },
                implementationType,
                canOverrideRegistration);
        }

        public static void RegisterTransient<TService>(
                this ICompositionRegistrar registrar,
                Func<TService> instanceFactory,
                bool canOverrideRegistration = false)
            where TService : class
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(instanceFactory, nameof(instanceFactory));

            // As with the singleton factory overload, the registry argument is discarded, so the
            // factory works without access to other services.
            registrar.RegisterTransient(
                typeof(TService),
                registry => instanceFactory(),
                canOverrideRegistration);
        }

        /// <summary>
        /// Registers a concrete class as its own service. Unlike
        /// RegisterSingleton&lt;TConcrete&gt;, it calls the registrar's array-taking method
        /// directly instead of going through the Type-based extension.
        /// </summary>
        public static void RegisterTransient<TConcrete>(
                this ICompositionRegistrar registrar,
                bool canOverrideRegistration = false)
            where TConcrete : class
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterTransient(
                new[] { typeof(TConcrete) },
                typeof(TConcrete),
                canOverrideRegistration);
        }

        /// <summary>
        /// Transient counterpart of RegisterSingletonDecorator, with the same split between
        /// canDuplicateRegistration and throwOnDuplicate.
        /// </summary>
        public static void RegisterTransientDecorator<TService, TDecorator>(
                this ICompositionRegistrar registrar,
                bool canDuplicateRegistration = false,
                bool throwOnDuplicate = true)
            where TService : class
            where TDecorator : class, TService
        {
            Check.NotNull(registrar, nameof(registrar));

            TryOrFail(
                () => registrar.RegisterTransientDecorator(
                    typeof(TService),
                    typeof(TDecorator),
                    canDuplicateRegistration),
                throwOnDuplicate);
        }

        public static ICompositionRegistrar AddComponent<TComponent>(
                this ICompositionRegistrar registrar)
            where TComponent : ICompositionComponent, new()
        {
            // Creates the component with its parameterless constructor and delegates to the
            // instance overload, returning the same registrar for chaining.
            return AddComponent(registrar, new TComponent());
        }

        public static ICompositionRegistrar AddComponent(
                this ICompositionRegistrar registrar,
                ICompositionComponent component)
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(component, nameof(component));

            // The component registers its own services. Anything it throws propagates, and the
            // registrar is then not returned.
            component.Register(registrar);

            return registrar;
        }

        public static ICompositionRegistrar AddComponents(
                this ICompositionRegistrar registrar,
                System.Collections.Generic.IEnumerable<ICompositionComponent> components)
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(components, nameof(components));

            // Components register in enumeration order, so a later component's registrations run
            // after those of earlier ones. The sequence is enumerated once, and an empty sequence
            // leaves the registrar untouched.
            foreach (ICompositionComponent component in components)
                component.Register(registrar);

            return registrar;
        }

        public static void AppendContainerScopeService<TImplementation>(
                this ICompositionRegistrar registrar,
                bool canDuplicateRegistration = false)
            where TImplementation : class, IContainerScopeService
        {
            Check.NotNull(registrar, nameof(registrar));

            // throwOnDuplicate keeps its default of true here, so a duplicate the registrar
            // rejects always surfaces as an exception.
            registrar.AppendToSingletonCollection<IContainerScopeService, TImplementation>(
                canDuplicateRegistration);
        }

        #region Helpers

        /// <summary>
        /// Swallows only DuplicateRegistrationException, and only when throwOnFail is false. The
        /// exception filter lets any other exception, or a duplicate with throwOnFail true,
        /// propagate unchanged.
        /// </summary>
        private static void TryOrFail(Action action, bool throwOnFail)
        {
            try
            {
                action();
            }
            catch (DuplicateRegistrationException)
                when (throwOnFail == false)
            {
                /* Ignore error */
            }
        }

        #endregion
    }
}
