/*
 * Builds an inspectable picture of a composition's registrations by being visited once per
 * registration: plain type, factory, instance, decorator, collection type and collection instance.
 * Type, factory and instance registrations share one map from service type to implementation type,
 * lifetime and any stored factory or instance, so a clash between these kinds is caught in either
 * direction. Decorator and collection registrations each map a service type to a set of types
 * under one lifetime. A child visitor built from a parent starts with all the parent's type
 * registrations but only its singleton decorator and collection entries, and its own visits then
 * add to that copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Composition.Registrations
{
    /// <summary>
    ///     Collects registrations for inspection
    /// </summary>
    public sealed class InspectRegistrationsVisitor : ICompositionRegistrationVisitor
    {
        /// <summary>
        /// For each service type, the set of decorator types and the one lifetime that every later
        /// decorator visited for that service type must match.
        /// </summary>
        private readonly Dictionary<Type, (HashSet<Type>, CompositionLifetime)>
            _decoratorRegistrations; //service type to decorators

        /// <summary>
        /// For each service type, the set of collection implementation types and the one lifetime
        /// that every later collection entry for it must match.
        /// </summary>
        private readonly Dictionary<Type, (HashSet<Type>, CompositionLifetime)>
            _collectionRegistrations; //service type to collection values

        // service type to implementation type
        private readonly Dictionary<Type, (Type, CompositionLifetime, object)> _typeRegistrations;

        /// <summary>
        ///     Creates new instance of <see cref="InspectRegistrationsVisitor" />
        /// </summary>
        public InspectRegistrationsVisitor(InspectRegistrationsVisitor parentNodeVisitor)
        {
            // Only singleton decorator entries are inherited: if a parent holds one service type
            // as Transient and another as Singleton, the child starts with the second only. The
            // parent's property already returns cloned sets, so adding to the child's sets leaves
            // the parent's unchanged.
            _decoratorRegistrations = parentNodeVisitor == null
                ? new Dictionary<Type, (HashSet<Type>, CompositionLifetime)>()
                : new Dictionary<Type, (HashSet<Type>, CompositionLifetime)>(
                    FilterByLifetime(parentNodeVisitor.DecoratorRegistrations, CompositionLifetime.Singleton));

            // Collection entries are inherited under the same singleton-only rule, through the
            // same cloned sets.
            _collectionRegistrations = parentNodeVisitor == null
                ? new Dictionary<Type, (HashSet<Type>, CompositionLifetime)>()
                : new Dictionary<Type, (HashSet<Type>, CompositionLifetime)>(
                    FilterByLifetime(parentNodeVisitor.CollectionRegistrations, CompositionLifetime.Singleton));

            // Type registrations are copied whatever their lifetime; the dictionary is new, but
            // any stored factory or instance object is the same reference the parent holds.
            _typeRegistrations =
                parentNodeVisitor == null
                    ? new Dictionary<Type, (Type, CompositionLifetime, object)>()
                    : new Dictionary<Type, (Type, CompositionLifetime, object)>(
                        parentNodeVisitor.TypeRegistrations);
        }

        /// <summary>
        ///     Gets registration decorators
        /// </summary>
        public ReadOnlyDictionary<Type, (HashSet<Type>, CompositionLifetime)> DecoratorRegistrations
            => new ReadOnlyDictionary<Type, (HashSet<Type>, CompositionLifetime)>(CloneRegistrations(_decoratorRegistrations));

        /// <summary>
        ///     Gets registration collection registrations
        /// </summary>
        public ReadOnlyDictionary<Type, (HashSet<Type>, CompositionLifetime)> CollectionRegistrations
            => new ReadOnlyDictionary<Type, (HashSet<Type>, CompositionLifetime)>(CloneRegistrations(_collectionRegistrations));

        /// <summary>
        ///     Gets type registrations
        /// </summary>
        public ReadOnlyDictionary<Type, (Type, CompositionLifetime, object)> TypeRegistrations
            => new ReadOnlyDictionary<Type, (Type, CompositionLifetime, object)>(_typeRegistrations);


        /// <summary>
        ///     Visit type registration
        /// </summary>
        /// <param name="registration">registration to visit as type registration</param>
        public void Visit(TypeRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // Each service type is checked and stored on its own, so an exception part way through
            // leaves the earlier service types of this registration already recorded.
            foreach (var serviceType in registration.ServiceTypes)
            {
                // Without override permission an existing entry is accepted only if it is the same
                // plain registration; with permission the entry is simply replaced below.
                if (_typeRegistrations.TryGetValue(serviceType, out var existing) && !registration.CanOverrideRegistration)
                {
                    // An entry holding a factory or instance has a non-null third item, so it
                    // conflicts with a plain type registration even when the implementation type
                    // is the same.
                    if (!Equals(existing.Item1, registration.ImplementationType) || existing.Item3 != null)
                        throw new CompositionException("Service type " + serviceType.FullName +
                                                       " cannot be registered with implementation : " + registration.ImplementationType.FullName +
                                                       " Because it is already registered with " + (existing.Item3 != null ? "instance" : "implementation") + " => " + existing.Item1.FullName);
                    // The same implementation with a different lifetime is also a conflict.
                    if (!Equals(existing.Item2, registration.Lifetime))
                        throw new CompositionException(string.Format("Service type {0} cannot be registered with implementation : {1} and lifetime : ", serviceType.FullName, registration.ImplementationType.FullName, registration.Lifetime) +
                                                       string.Format("Because it is already registered with life time => {0}", existing.Item2));

                    // An identical re-registration is tolerated and the stored entry stays as it
                    // is.
                    continue;
                }

                // A null third item marks a plain type registration; the factory and instance
                // visits compare against it.
                _typeRegistrations[serviceType] = (registration.ImplementationType, registration.Lifetime, null);
            }
        }

        /// <summary>
        ///     Visit factory registration
        /// </summary>
        /// <param name="registration">registration to visit as factory registration</param>
        public void Visit(FactoryRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // The creator's own runtime type stands in as the implementation type, so two
            // different creator objects of the same type are still told apart by the object
            // comparison below.
            var implementationType = registration.InstanceCreator.GetType();
            if (_typeRegistrations.TryGetValue(registration.ServiceType, out var existing) && !registration.CanOverrideRegistration)
            {
                // Accepted only when this exact creator object is already stored; a plain type
                // entry has a null third item and always fails this check.
                if (!Equals(existing.Item1, implementationType) || !Equals(existing.Item3, registration.InstanceCreator))
                    throw new CompositionException("Service type " + registration.ServiceType.FullName +
                                                   " cannot be registered with implementation : " + implementationType.FullName +
                                                   " Because it is already registered with " + (existing.Item3 != null ? "instance" : "implementation") + " => " + existing.Item1.FullName);
                if (!Equals(existing.Item2, registration.Lifetime))
                    throw new CompositionException(string.Format("Service type {0} cannot be registered with implementation : {1} and lifetime : ", registration.ServiceType.FullName, implementationType.FullName, registration.Lifetime) +
                                                   string.Format("Because it is already registered with life time => {0}", existing.Item2));

                // A factory registration has a single service type, so nothing else is left to
                // record.
                return;
            }

            _typeRegistrations[registration.ServiceType] = (implementationType, registration.Lifetime, registration.InstanceCreator);
        }

        /// <summary>
        ///     Visit instance registration
        /// </summary>
        /// <param name="registration">registration to visit as instance registration</param>
        public void Visit(InstanceRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // The instance's runtime type is recorded rather than the service type, so the entry
            // names the concrete class.
            var implementationType = registration.Instance.GetType();


            foreach (var serviceType in registration.ServiceTypes)
            {
                if (_typeRegistrations.TryGetValue(serviceType, out var existing) && !registration.CanOverrideRegistration)
                {
                    // Accepted only when the very same instance object is already stored for this
                    // service type.
                    if (!Equals(existing.Item1, implementationType) || !Equals(existing.Item3, registration.Instance))
                        throw new CompositionException("Service type " + serviceType.FullName + " cannot be registered with "
                                                       + registration.Instance.GetType().FullName + " instance." +
                                                       " Because it is already registered with " + (existing.Item3 != null ? "instance" : "implementation") + " => " + existing.Item1.FullName);
                    // Instances are recorded as singletons, so an existing entry with any other
                    // lifetime conflicts.
                    if (!Equals(existing.Item2, CompositionLifetime.Singleton))
                        throw new CompositionException(string.Format("Service type {0} cannot be registered with {1} instance and life time => {2}", serviceType.FullName, registration.Instance.GetType().FullName,
                                                           CompositionLifetime.Singleton) +
                                                       string.Format("Because it is already registered with life time => {0}", existing.Item2));

                    continue;
                }

                _typeRegistrations[serviceType] = (implementationType, CompositionLifetime.Singleton, registration.Instance);
            }
        }

        /// <summary>
        ///     Visit decorator registration
        /// </summary>
        /// <param name="registration">registration to visit as decorator registration</param>
        public void Visit(DecoratorRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // The first decorator seen for a service type fixes the lifetime for all later ones.
            if (_decoratorRegistrations.TryGetValue(registration.ServiceType, out var existing))
            {
                // When duplicates are allowed, the add below does nothing because the set already
                // holds the type, so the decorator appears once.
                if (existing.Item1.Contains(registration.DecoratorType) && !registration.CanDuplicateRegistration)
                {
                    throw new DuplicateRegistrationException("Service type " + registration.ServiceType.FullName + " already contain " + registration.DecoratorType.FullName +
                                                             " Type as Decorator.");
                }

                if (!Equals(existing.Item2, registration.Lifetime))
                {
                    throw new CompositionException(string.Format("Service type {0} cannot be registered as decorator with lifetime => {1}", registration.ServiceType.FullName,
                                                       registration.Lifetime) +
                                                   string.Format("Because it is already registered with life time => {0}", existing.Item2));
                }
            }
            else _decoratorRegistrations[registration.ServiceType] = existing = (new HashSet<Type>(), registration.Lifetime);

            // existing is a copy of the tuple, but its first item refers to the set stored in the
            // dictionary, so this add updates the stored entry both when it was found and when it
            // was just created.
            existing.Item1.Add(registration.DecoratorType);
        }

        /// <summary>
        ///     Visit collection registration
        /// </summary>
        /// <param name="registration">registration to visit as collection registration</param>
        public void Visit(CollectionTypeRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // Follows the same rules as decorators: the first entry fixes the lifetime, and a
            // repeated type is rejected unless duplicates are allowed.
            if (_collectionRegistrations.TryGetValue(registration.ServiceType, out var existing))
            {
                if (existing.Item1.Contains(registration.ImplementationType) && !registration.CanDuplicateRegistration)
                {
                    throw new DuplicateRegistrationException("Service type " + registration.ServiceType.FullName + " already contain " + registration.ImplementationType.FullName +
                                                             " Type as collection registration.");
                }

                if (!Equals(existing.Item2, registration.Lifetime))
                {
                    throw new CompositionException(string.Format("Service type {0} cannot be registered as collection with lifetime => {1}", registration.ServiceType.FullName,
                                                       registration.Lifetime) +
                                                   string.Format("Because it is already registered with life time => {0}", existing.Item2));
                }
            }
            else _collectionRegistrations[registration.ServiceType] = existing = (new HashSet<Type>(), registration.Lifetime);


            // Adds to the set held in the dictionary through the tuple's reference, as in the
            // decorator visit.
            existing.Item1.Add(registration.ImplementationType);
        }

        /// <summary>
        ///     Visit collection instance registration
        /// </summary>
        /// <param name="registration">registration to visit as collection instance registration</param>
        public void Visit(CollectionInstanceRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // Only the instance's runtime type is kept, as a singleton collection entry, so two
            // instances of one class count as a duplicate unless duplicates are allowed.
            var collectionRegistration = new CollectionTypeRegistration(registration.ServiceType, registration.Instance.GetType(), CompositionLifetime.Singleton,
                registration.CanDuplicateRegistration);

            Visit(collectionRegistration);
        }

        /// <summary>
        /// Copies each set so that code reading the public properties cannot change this visitor's
        /// sets through the returned dictionary.
        /// </summary>
        private static Dictionary<Type, (HashSet<Type>, CompositionLifetime)> CloneRegistrations(
            IDictionary<Type, (HashSet<Type>, CompositionLifetime)> source)
            => source.ToDictionary(
                keySelector: x => x.Key,
                elementSelector: x => CloneRegistration(x.Value));

        /// <summary>
        /// Keeps the entries whose lifetime matches and does not copy their sets; the constructor
        /// passes in dictionaries already cloned by the parent's properties.
        /// </summary>
        private static Dictionary<Type, (HashSet<Type>, CompositionLifetime)> FilterByLifetime(
            IDictionary<Type, (HashSet<Type>, CompositionLifetime)> source, CompositionLifetime lifetime)
            => source.Where(pair => pair.Value.Item2 == lifetime)
                .ToDictionary(
                    keySelector: pair => pair.Key,
                    elementSelector: pair => pair.Value);

        /// <summary>
        /// Builds a new set holding the same types and pairs it with the unchanged lifetime.
        /// </summary>
        internal static (HashSet<Type>, CompositionLifetime) CloneRegistration((HashSet<Type>, CompositionLifetime) value)
            => (new HashSet<Type>(value.Item1), value.Item2);
    }
}
