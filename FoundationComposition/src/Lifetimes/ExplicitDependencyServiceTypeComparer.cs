/*
 * Treats two explicit dependencies as equal when they name the same service type, ignoring value
 * and override flag, so a set or Distinct using it keeps one dependency per service type.
 */
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Composition.Lifetimes
{
    public sealed class ExplicitDependencyServiceTypeComparer : IEqualityComparer<ExplicitDependency>
    {
        public bool Equals(ExplicitDependency x, ExplicitDependency y)
        {
            Check.NotNull(x, nameof(x));
            Check.NotNull(y, nameof(y));

            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x.GetType() != y.GetType())
            {
                return false;
            }

            return x.ServiceType == y.ServiceType;
        }

        public int GetHashCode(ExplicitDependency obj)
        {
            Check.NotNull(obj, nameof(obj));

            // The hash uses only the service type, which keeps it consistent with Equals.
            return obj.ServiceType.GetHashCode() * 397;
        }
    }
}
