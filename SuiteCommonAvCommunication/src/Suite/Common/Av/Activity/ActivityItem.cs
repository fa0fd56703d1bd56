/*
 * Positional record linking a threat id to a named, typed, timestamped activity.
 */
using System;

namespace Suite.Common.Av.Activity;

[Serializable]
public record ActivityItem (Guid ThreatId, string Name, ActivityType ActivityType, DateTimeOffset Timestamp)
{
}
