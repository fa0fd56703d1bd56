/*
 * Status strings counted as expired; the default comparer makes lookups case-sensitive.
 */
namespace Foundation.AuraPlatform.Billing;
using System.Collections.Generic;
using Dto;

internal static class SubscriptionStatuses
{
    public static readonly HashSet<string> Expired = ["archived", "closed", "paused", "superseded"];
}
