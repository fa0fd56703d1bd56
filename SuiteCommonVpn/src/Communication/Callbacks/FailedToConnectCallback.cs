/*
 * Reports a failed connection attempt as a serializable Callback record carrying two values: a
 * Reason and a ConnectionFailedReason. Printing, hashing and equality each chain to the base
 * record and then add both fields in declaration order.
 */
using System;
using System.Runtime.Serialization;
using Suite.Common.Vpn.Communication.Callbacks;
using Foundation.Common;
using Foundation.Rpc;
using System.Text;
using System.Collections.Generic;

namespace Suite.Common.Vpn.Communication.Callbacks;

[CallbackNoInvalidate]
[DataContract]
public sealed record FailedToConnectCallback : Callback, IEquatable<FailedToConnectCallback>
{
    private readonly Reason _connectionReason;
    /// <summary>
    /// Has no initializer in either constructor, so a default-constructed instance holds the
    /// default value of ConnectionFailedReason.
    /// </summary>
    private readonly ConnectionFailedReason _faultType;
    protected override Type EqualityContract
	{
		get
		{
			return typeof(FailedToConnectCallback);
		}
	}
    [DataMember]
	public Reason ConnectionReason
	{
		get
		{
			return _connectionReason;
		}
		init
		{
			_connectionReason = value;
		}
	}
    [DataMember]
	public ConnectionFailedReason FaultType
	{
		get
		{
			return _faultType;
		}
		init
		{
			_faultType = value;
		}
	}
    public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("FailedToConnectCallback");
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
		builder.Append("ConnectionReason = ");
		// The Append(object) overload appends nothing when the value is null.
		builder.Append((object)ConnectionReason);
		builder.Append(", ");
		builder.Append("FaultType = ");
		builder.Append(FaultType.ToString());
		return true;
	}
    public override int GetHashCode()
	{
		// Each field is folded in turn as hash * -1521134295 + fieldHash. With base 0, reason hash
		// 2 and fault hash 3, the first step gives 2 and the second gives 2 * -1521134295 + 3,
		// wrapped to 32 bits.
		return (base.GetHashCode() * -1521134295 + EqualityComparer<Reason>.Default.GetHashCode(_connectionReason)) * -1521134295 + EqualityComparer<ConnectionFailedReason>.Default.GetHashCode(_faultType);
	}
    public bool Equals(FailedToConnectCallback? other)
	{
		// Both fields must match through their default comparers, and only after base equality has
		// passed.
		return (object)this == other || (base.Equals(other) && EqualityComparer<Reason>.Default.Equals(_connectionReason, other._connectionReason) && EqualityComparer<ConnectionFailedReason>.Default.Equals(_faultType, other._faultType));
	}
    private FailedToConnectCallback(FailedToConnectCallback original)
		: base(original)
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		_connectionReason = original._connectionReason;
		_faultType = original._faultType;
	}
    public FailedToConnectCallback()
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		// Starts the reason at Reason.Empty rather than the type's default, unless an init setter
		// replaces it.
		_connectionReason = Reason.Empty;
	}
}
