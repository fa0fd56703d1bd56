/*
 * Records every registration it is visited with, whatever its kind, in the order the visits
 * happen. Each of the six overloads adds its argument to one shared list typed as IRegistration.
 * Duplicates are kept, and a null argument is added as it is. Registrations exposes that same
 * list, so later visits still show through an earlier reference.
 */
using System.Collections.Generic;

namespace Foundation.Composition.Registrations
{
    public sealed class CollectRegistrationsVisitor : ICompositionRegistrationVisitor
    {
        /// <summary>
        /// One list for all kinds, so relative order across kinds is preserved.
        /// </summary>
        private readonly List<IRegistration> registrations;

        public CollectRegistrationsVisitor()
        {
            registrations = new List<IRegistration>();
        }

        public IReadOnlyCollection<IRegistration> Registrations
        {
            get { return registrations; }
        }

        public void Visit(TypeRegistration registration)
        {
            registrations.Add(registration);
        }

        public void Visit(FactoryRegistration registration)
        {
            registrations.Add(registration);
        }

        public void Visit(DecoratorRegistration registration)
        {
            registrations.Add(registration);
        }

        public void Visit(InstanceRegistration registration)
        {
            registrations.Add(registration);
        }

        public void Visit(CollectionTypeRegistration registration)
        {
            registrations.Add(registration);
        }

        public void Visit(CollectionInstanceRegistration registration)
        {
            registrations.Add(registration);
        }
    }
}
