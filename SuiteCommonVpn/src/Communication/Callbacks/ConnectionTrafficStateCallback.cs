/*
 * Wraps one ConnectionTrafficState value in a serializable Callback record. Its ToString, equality
 * and hash all start from the base record's result and then add this single field. Because
 * EqualityContract returns this exact type, an instance never equals a different Callback subtype.
 * This holds even when that subtype carries the same base data.
 */
using System;
using System.Runtime.Serialization;
using Suite.Common.Vpn.Communication.Callbacks;
using Foundation.Vpn.Diagnostics;
using Foundation.Rpc;
using System.Text;
using System.Collections.Generic;

namespace Suite.Common.Vpn.Communication.Callbacks;

[DataContract]
public sealed record ConnectionTrafficStateCallback : Callback, IEquatable<ConnectionTrafficStateCallback>
{
    private readonly ConnectionTrafficState _connectionTrafficState;
    protected override Type EqualityContract
	{
		get
		{
			return typeof(ConnectionTrafficStateCallback);
		}
	}
    [DataMember]
	public ConnectionTrafficState ConnectionTrafficState
	{
		get
		{
			return _connectionTrafficState;
		}
		init
		{
			_connectionTrafficState = value;
		}
	}
    public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("ConnectionTrafficStateCallback");
		stringBuilder.Append(" { ");
		// Yields text such as "ConnectionTrafficStateCallback { <base members>,
		// ConnectionTrafficState = <value> }", where the comma appears only if the base printed
		// something.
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
		builder.Append("ConnectionTrafficState = ");
		// Calls ToString directly on the property value rather than going through the
		// Append(object) overload.
		builder.Append(ConnectionTrafficState.ToString());
		return true;
	}
    public override int GetHashCode()
	{
		return base.GetHashCode() * -1521134295 + EqualityComparer<ConnectionTrafficState>.Default.GetHashCode(_connectionTrafficState);
	}
    public bool Equals(ConnectionTrafficStateCallback? other)
	{
		// Checks reference identity first as a shortcut. After that, base equality must succeed,
		// which rules out null and any other runtime type, before the fields are compared.
		return (object)this == other || (base.Equals(other) && EqualityComparer<ConnectionTrafficState>.Default.Equals(_connectionTrafficState, other._connectionTrafficState));
	}
    /// <summary>
    /// A with-expression calls this to clone the record, and init setters then overwrite the copied
    /// field.
    /// </summary>
    private ConnectionTrafficStateCallback(ConnectionTrafficStateCallback original)
		: base(original)
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		_connectionTrafficState = original._connectionTrafficState;
	}
    public ConnectionTrafficStateCallback() 
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
	}
}
