/*
 * Carries one ConnectionState value as a serializable callback payload, with record value equality
 * built on the base Callback. Equality, hashing and printing each run the base logic first and
 * then fold in this field, so two instances match only when their runtime types, base members and
 * state all agree.
 */
using System;
using System.Runtime.Serialization;
using Suite.Common.Vpn.Communication.Callbacks;
using Foundation.Rpc;
using System.Text;
using System.Collections.Generic;

namespace Suite.Common.Vpn.Communication.Callbacks;

[DataContract]
public sealed record ConnectionStateCallback : Callback, IEquatable<ConnectionStateCallback>
{
    private readonly ConnectionState _connectionState;
    /// <summary>
    /// Returning the exact type makes the base equality check reject any other Callback-derived
    /// record, even one whose base members are equal.
    /// </summary>
    protected override Type EqualityContract
	{
		get
		{
			return typeof(ConnectionStateCallback);
		}
	}
    [DataMember]
	public ConnectionState ConnectionState
	{
		get
		{
			return _connectionState;
		}
		init
		{
			_connectionState = value;
		}
	}
    public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("ConnectionStateCallback");
		stringBuilder.Append(" { ");
		// PrintMembers reports whether it wrote anything; a space is added before the closing
		// brace only in that case.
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
		builder.Append("ConnectionState = ");
		builder.Append(this.ConnectionState.ToString());
		return true;
	}
    public override int GetHashCode()
	{
		// Scales the base hash by -1521134295 and adds the field hash; for a base hash of 1 and a
		// field hash of 5 this gives -1521134290, wrapping on overflow in an unchecked context.
		return base.GetHashCode() * -1521134295 + EqualityComparer<ConnectionState>.Default.GetHashCode(_connectionState);
	}
    public bool Equals(ConnectionStateCallback? other)
	{
		// base.Equals is false for null or a different EqualityContract, so other is non-null
		// whenever its field is read.
		return (object)this == other || (base.Equals(other) && EqualityComparer<ConnectionState>.Default.Equals(_connectionState, other._connectionState));
	}
    private ConnectionStateCallback(ConnectionStateCallback original)
		: base(original)
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		_connectionState = original._connectionState;
	}
    public ConnectionStateCallback() 
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
	}
}
