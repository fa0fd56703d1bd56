/*
 * Turns each registration call into a registration object and passes it straight to the one
 * visitor given at construction. No registrations are stored here, so the effect of any call
 * depends entirely on that visitor, for example a collector that keeps all registrations or only
 * open generic ones. Singleton and transient methods build the same registration class and differ
 * only in the lifetime they set. Instance registrations and collection-instance entries carry no
 * lifetime argument. Register takes a registration built elsewhere and lets it choose the visitor
 * overload itself.
 */
using Foundation.Annotations;
using System;

namespace Foundation.Composition.Registrations
{
    public sealed class CompositionRegistrar : ICompositionRegistrar
    {
        /// <summary>
        /// The only state; every method forwards its result here.
        /// </summary>
        private readonly ICompositionRegistrationVisitor visitor;

        public CompositionRegistrar(ICompositionRegistrationVisitor visitor)
        {
            Check.NotNull(visitor, nameof(visitor));

            this.visitor = visitor;
        }

        /// <summary>
        /// One TypeRegistration covers all service types in the array, each mapped to the same
        /// implementation type with Singleton lifetime.
        /// </summary>
        public void RegisterSingleton(Type[] serviceTypes, Type implementationType, Boolean canOverrideRegistration)
        {
            var registration = new TypeRegistration(
                serviceTypes: serviceTypes,
                implementationType: implementationType,
                lifetime: CompositionLifetime.Singleton,
                canOverrideRegistration: canOverrideRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// The creator receives an IServiceRegistry; the FactoryRegistration keeps it with the
        /// Singleton lifetime.
        /// </summary>
        public void RegisterSingleton(Type serviceType, Func<IServiceRegistry, Object> instanceCreator, Boolean canOverrideRegistration)
        {
            var registration = new FactoryRegistration(
                serviceType: serviceType,
                instanceCreator: instanceCreator,
                lifetime: CompositionLifetime.Singleton,
                canOverrideRegistration: canOverrideRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Decorators use canDuplicateRegistration, whereas plain type and factory registrations
        /// use canOverrideRegistration.
        /// </summary>
        public void RegisterSingletonDecorator(Type serviceType, Type decoratorType, Boolean canDuplicateRegistration)
        {
            var registration = new DecoratorRegistration(
                serviceType: serviceType,
                decoratorType: decoratorType,
                lifetime: CompositionLifetime.Singleton,
                canDuplicateRegistration: canDuplicateRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Binds one existing object to every service type in the array; no lifetime is passed.
        /// </summary>
        public void RegisterInstance(Type[] serviceTypes, Object instance, Boolean canOverrideRegistration)
        {
            var registration = new InstanceRegistration(
                serviceTypes: serviceTypes,
                instance: instance,
                canOverrideRegistration: canOverrideRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Builds a CollectionTypeRegistration, whose constructor checks serviceType and
        /// implementationType for null before the visitor is reached.
        /// </summary>
        public void AppendToSingletonCollection(Type serviceType, Type implementationType, Boolean canDuplicateRegistration)
        {
            var registration = new CollectionTypeRegistration(
                serviceType: serviceType,
                implementationType: implementationType,
                lifetime: CompositionLifetime.Singleton,
                canDuplicateRegistration: canDuplicateRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Overload by argument type: an Object instance rather than a Type selects the instance
        /// form, which AsCompositionRegistrations always reports as Singleton.
        /// </summary>
        public void AppendToSingletonCollection(Type serviceType, Object instance, Boolean canDuplicateRegistration)
        {
            var registration = new CollectionInstanceRegistration(
                serviceType: serviceType,
                instance: instance,
                canDuplicateRegistration: canDuplicateRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Same as the Type[] singleton overload except for Transient lifetime.
        /// </summary>
        public void RegisterTransient(Type[] serviceTypes, Type implementationType, Boolean canOverrideRegistration)
        {
            var registration = new TypeRegistration(
                serviceTypes: serviceTypes,
                implementationType: implementationType,
                lifetime: CompositionLifetime.Transient,
                canOverrideRegistration: canOverrideRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Transient counterpart of the factory singleton overload.
        /// </summary>
        public void RegisterTransient(Type serviceType, Func<IServiceRegistry, Object> instanceCreator, Boolean canOverrideRegistration)
        {
            var registration = new FactoryRegistration(
                serviceType: serviceType,
                instanceCreator: instanceCreator,
                lifetime: CompositionLifetime.Transient,
                canOverrideRegistration: canOverrideRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Transient counterpart of RegisterSingletonDecorator.
        /// </summary>
        public void RegisterTransientDecorator(Type serviceType, Type decoratorType, Boolean canDuplicateRegistration)
        {
            var registration = new DecoratorRegistration(
                serviceType: serviceType,
                decoratorType: decoratorType,
                lifetime: CompositionLifetime.Transient,
                canDuplicateRegistration: canDuplicateRegistration
            );
            visitor.Visit(registration);
        }

        /// <summary>
        /// Accepts any IRegistration, including ones built outside this class.
        /// </summary>
        public void Register(IRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // The static type here is IRegistration, so calling visitor.Visit directly would not
            // choose an overload; the registration's own Visit calls back with its concrete type.
            registration.Visit(visitor);
        }
    }
}
