/*
 * Collects only the type registrations whose implementation type still has unbound generic
 * parameters, as one visitor in a registration pass. Each other registration kind has an empty
 * Visit overload, so it is dropped. Registrations returns the live list rather than a copy, so it
 * shows every match from the visits made so far, in visit order.
 */
using Foundation.Annotations;
using System.Collections.Generic;

namespace Foundation.Composition.Registrations
{
    public sealed class CollectOpenGenericRegistrationsVisitor : ICompositionRegistrationVisitor
    {
        private readonly List<TypeRegistration> registrations;

        public CollectOpenGenericRegistrationsVisitor()
        {
            registrations = new List<TypeRegistration>();
        }

        public IReadOnlyCollection<TypeRegistration> Registrations
        {
            get { return registrations; }
        }

        public void Visit(TypeRegistration registration)
        {
            Check.NotNull(registration, nameof(registration));

            // ContainsGenericParameters is true for an open definition such as List<> and for any
            // type still built on an unbound parameter, while a closed type such as List<int> is
            // skipped.
            if (registration.ImplementationType.ContainsGenericParameters)
            {
                registrations.Add(registration);
            }
        }

        /// <summary>
        /// These empty overloads keep factory, decorator, instance and both collection kinds out of
        /// the list, even when they involve generic types.
        /// </summary>
        public void Visit(FactoryRegistration registration)
        {
        }

        public void Visit(DecoratorRegistration registration)
        {
        }

        public void Visit(InstanceRegistration registration)
        {
        }

        public void Visit(CollectionTypeRegistration registration)
        {
        }

        public void Visit(CollectionInstanceRegistration registration)
        {
        }
    }
}
