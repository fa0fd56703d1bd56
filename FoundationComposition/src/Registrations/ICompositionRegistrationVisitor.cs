/*
 * Visitor with one overload for each of the six registration kinds, so an IRegistration can route
 * itself to the matching overload through its Visit method, and handlers need no type checks or
 * casts.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition.Registrations
{
    public interface ICompositionRegistrationVisitor
    {
        void Visit(TypeRegistration registration);

        void Visit(FactoryRegistration registration);

        void Visit(DecoratorRegistration registration);

        void Visit(InstanceRegistration registration);

        void Visit(CollectionTypeRegistration registration);

        void Visit(CollectionInstanceRegistration registration);
    }
}
