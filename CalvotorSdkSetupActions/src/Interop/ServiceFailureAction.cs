/*
 * Immutable pair of a failure action type and its delay. It has value equality, so two actions
 * with the same type and delay compare equal and hash alike.
 */
using System;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    public readonly struct ServiceFailureAction
        : IEquatable<ServiceFailureAction>
    {
        public ServiceFailureActionType Type { get; init; }

        public TimeSpan Delay { get; init; }

        public static bool operator ==(ServiceFailureAction left, ServiceFailureAction right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ServiceFailureAction left, ServiceFailureAction right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is ServiceFailureAction action && Equals(action);
        }

        /// <summary>
        /// Delay is compared as a TimeSpan, so a delay of 1 second equals one of 1000 milliseconds.
        /// </summary>
        public bool Equals(ServiceFailureAction other)
        {
            return Type == other.Type &&
                   Delay.Equals(other.Delay);
        }

        public override int GetHashCode()
        {
            // The hash combines Type and then Delay, so equal values always give equal hashes.
            return ((unchecked(-1695545619 * -1521134295) + Type.GetHashCode()) * -1521134295) + Delay.GetHashCode();
        }
    }
}
