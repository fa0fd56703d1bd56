/*
 * Immutable pairing of a service type with a non-null instance and an override flag, used to place
 * the instance into a child container. From<T> takes the service type from the static type
 * argument rather than from the value's runtime type.
 */
using Foundation.Annotations;

namespace Foundation.Composition.Lifetimes
{
    public sealed class ExplicitDependency
    {
        private readonly System.Type serviceType;
        private readonly object value;
        private readonly bool canOverrideRegistration;

        public ExplicitDependency(System.Type serviceType, object value, bool canOverrideRegistration)
        {
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(value, nameof(value));

            this.serviceType = serviceType;
            this.value = value;
            this.canOverrideRegistration = canOverrideRegistration;
        }

        public System.Type ServiceType => serviceType;
        public object Value => value;
        public bool CanOverrideRegistration => canOverrideRegistration;

        public static ExplicitDependency From<T>(T value, bool canOverrideRegistration = false)
            where T : class
        {
            // For example, From<IFoo>(new Foo()) gives ServiceType IFoo, and ToString then returns
            // "IFoo to Foo.".
            return new ExplicitDependency(typeof(T), value, canOverrideRegistration);
        }

        public override string ToString()
        {
            return ServiceType.Name + " to " + Value.GetType().Name + ".";
        }
    }
}
