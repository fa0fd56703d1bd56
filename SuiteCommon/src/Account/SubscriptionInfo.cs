/*
 * Describes a subscription as a data contract with value equality. Strings and partner identifiers
 * compare case-insensitively, and the hash uses the same case-insensitive comparers. ToString
 * shows only four fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Foundation.Auth;

namespace Suite.Common.Account;

[DataContract]
public sealed class SubscriptionInfo : IEquatable<SubscriptionInfo>
{
    /// <summary>
    /// A shared instance holding every default: empty strings, false flags, null term dates, no
    /// partners and the default Cohort.
    /// </summary>
    public static readonly SubscriptionInfo Unauthorized = new();

    [DataMember]
    public string Email { get; init; } = string.Empty;

    [DataMember]
    public string Name { get; init; } = string.Empty;

    [DataMember]
    public bool IsActive { get; init; }

    [DataMember]
    public bool IsPremium { get; init; }

    [DataMember]
    public bool IsOneTimePayment { get; init; }

    [DataMember]
    public DateTime? SubscriptionTermStart { get; init; }

    [DataMember]
    public DateTime? SubscriptionTermEnd { get; init; }

    [DataMember]
    public bool SubscriptionTermRenews { get; init; }

    [DataMember]
    public string PlanName { get; init; } = string.Empty;

    /// <summary>
    /// Equality compares partners in order, so ["a","B"] equals ["A","b"] but not ["b","a"].
    /// </summary>
    [DataMember]
    public IEnumerable<string> Partners { get; init; } = Enumerable.Empty<string>();

    [DataMember]
    public Cohort Cohort { get; init; }

    /// <summary>
    /// The static object.Equals returns true when both sides are null and false when exactly one is
    /// null. Otherwise it calls the overridden Equals.
    /// </summary>
    public static bool operator ==(SubscriptionInfo? left, SubscriptionInfo? right) => Equals(left, right);

    public static bool operator !=(SubscriptionInfo? left, SubscriptionInfo? right) => !Equals(left, right);

    public bool Equals(SubscriptionInfo? other)
    {
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        // IsOneTimePayment takes no part in this comparison, so two instances that differ only
        // there compare equal. Nullable dates are equal only if both are null or both have the
        // same value.
        return string.Equals(Email, other.Email, StringComparison.OrdinalIgnoreCase)
               && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
               && IsActive == other.IsActive
               && IsPremium == other.IsPremium
               && SubscriptionTermStart == other.SubscriptionTermStart
               && SubscriptionTermEnd == other.SubscriptionTermEnd
               && SubscriptionTermRenews == other.SubscriptionTermRenews
               && string.Equals(PlanName, other.PlanName, StringComparison.OrdinalIgnoreCase)
               && Partners.SequenceEqual(other.Partners, StringComparer.OrdinalIgnoreCase)
               && Cohort == other.Cohort;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj))
            return true;

        return obj is SubscriptionInfo other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Multiplications wrap on overflow instead of throwing, even in a checked build.
        unchecked
        {
            var hashCode = StringComparer.OrdinalIgnoreCase.GetHashCode(Email);
            hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
            hashCode = (hashCode * 397) ^ IsActive.GetHashCode();
            hashCode = (hashCode * 397) ^ IsPremium.GetHashCode();
            hashCode = (hashCode * 397) ^ SubscriptionTermStart?.GetHashCode() ?? 0;
            hashCode = (hashCode * 397) ^ SubscriptionTermEnd?.GetHashCode() ?? 0;
            hashCode = (hashCode * 397) ^ SubscriptionTermRenews.GetHashCode();
            hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(PlanName);
            // Folds the partners in order to mirror SequenceEqual. A null entry contributes 0, and
            // "A" and "a" hash alike.
            hashCode = (hashCode * 397) ^ Partners.Aggregate(0, (h, p) => (h * 397) ^ (p is null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(p)));
            hashCode = (hashCode * 397) ^ Cohort.GetHashCode();
            return hashCode;
        }
    }

    public override string ToString()
    {
        // The doubled braces print literal braces. With the invariant culture, booleans print as
        // True or False, for example "SubscriptionInfo {Name:'x', PlanName:'y', IsActive:'True',
        // IsPremium:'False'}". Email is not shown.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                             "SubscriptionInfo {{Name:'{0}', PlanName:'{1}', IsActive:'{2}', IsPremium:'{3}'}}",
                             Name,
                             PlanName,
                             IsActive,
                             IsPremium);
    }
}
