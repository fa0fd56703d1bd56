/*
 * Collects registrations in several shapes: singletons and transients bound by implementation type
 * or by factory delegate, decorators, fixed instances, and entries appended to a singleton
 * collection. Register takes an already built IRegistration directly.
 */
using System;

using Foundation.Composition.Internal;

using Foundation.Composition.Registrations;

namespace Foundation.Composition
{
    public interface ICompositionRegistrar
    {
        /// <summary>
        /// Binds several service types to one implementation type; canOverrideRegistration defaults
        /// to false, so callers must opt in explicitly.
        /// </summary>
        void RegisterSingleton(
            Type[] serviceTypes, 
            Type implementationType, 
            bool canOverrideRegistration = false);

        /// <summary>
        /// The creator delegate receives the registry, so it can resolve other services while
        /// building the instance.
        /// </summary>
        void RegisterSingleton(
            Type serviceType, 
            Func<IServiceRegistry, object> instanceCreator,
            bool canOverrideRegistration = false);

        /// <summary>
        /// Decorator and collection methods take canDuplicateRegistration instead of
        /// canOverrideRegistration, which also defaults to false.
        /// </summary>
        void RegisterSingletonDecorator(
            Type serviceType, 
            Type decoratorType,
            bool canDuplicateRegistration = false);

        /// <summary>
        /// Binds one prebuilt instance to every listed service type.
        /// </summary>
        void RegisterInstance(
            Type[] serviceTypes, 
            object instance,
            bool canOverrideRegistration = false);

        void AppendToSingletonCollection(
            Type serviceType, 
            Type implementationType,
            bool canDuplicateRegistration = false);

        /// <summary>
        /// Appends a prebuilt object, not a type, to the collection.
        /// </summary>
        void AppendToSingletonCollection(
            Type serviceType, 
            object instance,
            bool canDuplicateRegistration = false);

        void RegisterTransient(
            Type[] serviceTypes, 
            Type implementationType,
            bool canOverrideRegistration = false);

        void RegisterTransient(
            Type serviceType, 
            Func<IServiceRegistry, object> instanceCreator,
            bool canOverrideRegistration = false);

        void RegisterTransientDecorator(
            Type serviceType, 
            Type decoratorType, 
            bool canDuplicateRegistration = false);

        void Register(
            IRegistration registration);
    }
}
