namespace Foundation.AuraPlatform.Billing;

using System;
using Foundation.Auth;

/// <summary>
/// A subscription as the billing service or the sign-in library reports it. It is active unless its
/// status says otherwise: one of the expired statuses, or "inactive".
/// </summary>
internal sealed class Subscription : ISubscription
{
    /// <summary>
    /// The status the sign-in library's answer maps to when its subscription is not active.
    /// </summary>
    public const string InactiveStatus = "inactive";

    public string UserId { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    public string Category { get; init; } = string.Empty;

    public string PlanCode { get; init; } = string.Empty;

    public string Status { get; init; } = string.Empty;

    public DateTime TermStart { get; init; }

    public DateTime TermEnd { get; init; }

    public bool TermRenews { get; init; }

    public bool IsActive => !string.Equals(Status, InactiveStatus, StringComparison.Ordinal) && !SubscriptionStatuses.Expired.Contains(Status);

    public bool Equals(ISubscription? other)
    {
        return other is Subscription subscription
               && string.Equals(UserId, subscription.UserId, StringComparison.Ordinal)
               && string.Equals(Name, subscription.Name, StringComparison.Ordinal)
               && string.Equals(Category, subscription.Category, StringComparison.Ordinal)
               && string.Equals(PlanCode, subscription.PlanCode, StringComparison.Ordinal)
               && string.Equals(Status, subscription.Status, StringComparison.Ordinal)
               && TermStart == subscription.TermStart
               && TermEnd == subscription.TermEnd
               && TermRenews == subscription.TermRenews;
    }

    public override bool Equals(object? obj) => Equals(obj as ISubscription);

    public override int GetHashCode() => (UserId, Name, Status, TermEnd).GetHashCode();

    public override string ToString() => $"{Name} ({Status}, {TermStart:d} - {TermEnd:d})";
}

/// <summary>
/// A billing plan; plans are equal when their titles are.
/// </summary>
internal sealed class Plan : IPlan
{
    public Plan(string title)
    {
        Title = title ?? string.Empty;
    }

    public string Title { get; }

    public bool Equals(IPlan? other) => other is not null && string.Equals(Title, other.Title, StringComparison.Ordinal);

    public override bool Equals(object? obj) => Equals(obj as IPlan);

    public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(Title);

    public override string ToString() => Title;
}
