/*
 * Composite visitor that forwards every registration kind to each wrapped visitor in array order,
 * so several visitors can process a registration in one pass. With an empty array, each Visit does
 * nothing. An exception from one visitor stops the remaining visitors for that registration.
 */
using Foundation.Annotations;

namespace Foundation.Composition.Registrations
{
    public sealed class AggregatedCompositionRegistrationVisitor
        : ICompositionRegistrationVisitor
    {
        private readonly ICompositionRegistrationVisitor[] _visitors;

        public AggregatedCompositionRegistrationVisitor(
                params ICompositionRegistrationVisitor[] visitors)
        {
            Check.NotNull(visitors, nameof(visitors));

            // The array is stored as given rather than copied, so later changes to it by the
            // caller change which visitors are called.
            _visitors = visitors;
        }

        #region ICompositionRegistrationVisitor members

        /// <summary>
        /// Every overload repeats the same forwarding loop, one per registration kind the visitor
        /// interface declares.
        /// </summary>
        public void Visit(TypeRegistration registration)
        {
            foreach (ICompositionRegistrationVisitor visitor in _visitors)
                visitor.Visit(registration);
        }

        public void Visit(FactoryRegistration registration)
        {
            foreach (ICompositionRegistrationVisitor visitor in _visitors)
                visitor.Visit(registration);
        }

        public void Visit(DecoratorRegistration registration)
        {
            foreach (ICompositionRegistrationVisitor visitor in _visitors)
                visitor.Visit(registration);
        }

        public void Visit(InstanceRegistration registration)
        {
            foreach (ICompositionRegistrationVisitor visitor in _visitors)
                visitor.Visit(registration);
        }

        public void Visit(CollectionTypeRegistration registration)
        {
            foreach (ICompositionRegistrationVisitor visitor in _visitors)
                visitor.Visit(registration);
        }

        public void Visit(CollectionInstanceRegistration registration)
        {
            foreach (ICompositionRegistrationVisitor visitor in _visitors)
                visitor.Visit(registration);
        }

        #endregion
    }
}
