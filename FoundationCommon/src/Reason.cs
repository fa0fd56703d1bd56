using System;
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Foundation.Common
{
    /// <summary>
    /// Tells why an operation was started: a name and what triggered it.
    /// </summary>
    [DataContract]
    public sealed class Reason : IEquatable<Reason>
    {
        /// <summary>
        /// The reason used when none was given.
        /// </summary>
        public static readonly Reason Empty = new Reason(string.Empty);

        /// <summary>
        /// Initializes a new instance of the <see cref="Reason"/> class.
        /// </summary>
        /// <param name="name">The name of the reason.</param>
        /// <param name="trigger">What triggered the operation.</param>
        /// <param name="detail">An optional detail.</param>
        public Reason([NotNull] string name, ReasonTrigger trigger = ReasonTrigger.Unknown, string? detail = null)
        {
            Check.NotNull(name, nameof(name));

            Name = name;
            Trigger = trigger;
            Detail = detail;
        }

        /// <summary>
        /// Gets the name of the reason.
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Gets what triggered the operation.
        /// </summary>
        [DataMember]
        public ReasonTrigger Trigger { get; private set; }

        /// <summary>
        /// Gets the detail of the reason, if any.
        /// </summary>
        [DataMember]
        public string? Detail { get; private set; }

        /// <summary>
        /// Gets whether the operation was started without the user asking for it.
        /// </summary>
        public bool IsAutomatic()
        {
            switch (Trigger)
            {
                case ReasonTrigger.Auto:
                case ReasonTrigger.Automatic:
                case ReasonTrigger.System:
                case ReasonTrigger.Internal:
                case ReasonTrigger.Computation:
                case ReasonTrigger.FirstTime:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets whether the user asked for the operation.
        /// </summary>
        public bool IsManual()
        {
            switch (Trigger)
            {
                case ReasonTrigger.User:
                case ReasonTrigger.Ui:
                case ReasonTrigger.Interactive:
                case ReasonTrigger.UserRequestedFromUI:
                    return true;
                default:
                    return false;
            }
        }

        public static bool operator ==(Reason? left, Reason? right) => Equals(left, right);

        public static bool operator !=(Reason? left, Reason? right) => !Equals(left, right);

        /// <summary>
        /// Reasons are equal when their names, triggers and details are, so a reason that travelled
        /// through a service call still equals the one it was made from.
        /// </summary>
        public bool Equals(Reason? other)
        {
            if (other is null)
                return false;

            return ReferenceEquals(this, other)
                   || (string.Equals(Name, other.Name, StringComparison.Ordinal)
                       && Trigger == other.Trigger
                       && string.Equals(Detail, other.Detail, StringComparison.Ordinal));
        }

        public override bool Equals(object? obj) => obj is Reason other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                return (StringComparer.Ordinal.GetHashCode(Name ?? string.Empty) * 397) ^ (int)Trigger;
            }
        }

        public override string ToString() => Detail == null ? $"{Name} ({Trigger})" : $"{Name} ({Trigger}): {Detail}";

        /// <summary>
        /// What triggered an operation.
        /// </summary>
        [DataContract]
        public enum ReasonTrigger
        {
            [EnumMember] Unknown,
            [EnumMember] User,
            [EnumMember] Ui,
            [EnumMember] Interactive,
            [EnumMember] UserRequestedFromUI,
            [EnumMember] Auto,
            [EnumMember] Automatic,
            [EnumMember] System,
            [EnumMember] Internal,
            [EnumMember] Computation,
            [EnumMember] FirstTime,
            [EnumMember] OtherError
        }
    }
}
