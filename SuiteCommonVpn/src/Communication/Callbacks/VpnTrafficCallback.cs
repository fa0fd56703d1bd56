/*
 * Carries a sequence of UserTrafficStatistics as a serializable Callback record. The sequence is
 * stored and passed on by reference without enumeration. Equality and hashing therefore depend on
 * the collection object itself, not on its elements.
 */
using System;
using System.Runtime.Serialization;
using Suite.Common.Vpn.Communication.Callbacks;
using Foundation.Vpn.BandwidthLimit;
using Foundation.Rpc;
using System.Text;
using System.Collections.Generic;

namespace Suite.Common.Vpn.Communication.Callbacks;

[DataContract]
public sealed record VpnTrafficCallback : Callback, IEquatable<VpnTrafficCallback>
{
    private readonly IEnumerable<UserTrafficStatistics> _traffic;
    protected override Type EqualityContract
	{
		get
		{
			return typeof(VpnTrafficCallback);
		}
	}
    [DataMember]
	public IEnumerable<UserTrafficStatistics> Traffic
	{
		get
		{
			return _traffic;
		}
		init
		{
			_traffic = value;
		}
	}
    public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("VpnTrafficCallback");
		stringBuilder.Append(" { ");
		if (PrintMembers(stringBuilder))
		{
			stringBuilder.Append(' ');
		}
		stringBuilder.Append('}');
		return stringBuilder.ToString();
	}
    protected override bool PrintMembers(StringBuilder builder)
	{
		if (base.PrintMembers(builder))
		{
			builder.Append(", ");
		}
		builder.Append("Traffic = ");
		// Appends the collection object's ToString, which for an array or list is its type name
		// rather than its elements.
		builder.Append((object)Traffic);
		return true;
	}
    public override int GetHashCode()
	{
		// The collection's own GetHashCode is used, which for arrays and lists is identity-based.
		return base.GetHashCode() * -1521134295 + EqualityComparer<IEnumerable<UserTrafficStatistics>>.Default.GetHashCode(_traffic);
	}
    public bool Equals(VpnTrafficCallback? other)
	{
		// Two callbacks whose sequences hold the same elements in different collection instances
		// are unequal under the default comparer.
		return (object)this == other || (base.Equals(other) && EqualityComparer<IEnumerable<UserTrafficStatistics>>.Default.Equals(_traffic, other._traffic));
	}
    private VpnTrafficCallback(VpnTrafficCallback original)
		: base(original)
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		// The clone shares the same collection reference as the original.
		_traffic = original._traffic;
	}
    public VpnTrafficCallback()
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		// Array.Empty returns a cached instance, so two default-constructed callbacks share it and
		// compare equal on this field.
		_traffic = Array.Empty<UserTrafficStatistics>();
	}
}
