/*
 * Sends a location string as a serializable Callback record. Equality, hashing and printing chain
 * to the base record and then include the string. Instances default to an empty location.
 */
using System;
using System.Runtime.Serialization;
using Suite.Common.Vpn.Communication.Callbacks;
using Foundation.Rpc;
using System.Text;
using System.Collections.Generic;

namespace Suite.Common.Vpn.Communication.Callbacks;

[DataContract]
public sealed record VpnLocationCallback : Callback, IEquatable<VpnLocationCallback>
{
    private readonly string _location;
    protected override Type EqualityContract
	{
		get
		{
			return typeof(VpnLocationCallback);
		}
	}
    [DataMember]
	public string Location
	{
		get
		{
			return _location;
		}
		init
		{
			_location = value;
		}
	}
    public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("VpnLocationCallback");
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
		builder.Append("Location = ");
		// Goes through Append(object), which writes nothing when Location has been set to null.
		builder.Append((object)Location);
		return true;
	}
    public override int GetHashCode()
	{
		// The default string comparer hashes by ordinal value, which fits the case-sensitive
		// equality below.
		return base.GetHashCode() * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_location);
	}
    public bool Equals(VpnLocationCallback? other)
	{
		// Compares ordinally, so "Paris" and "paris" give unequal callbacks.
		return (object)this == other || (base.Equals(other) && EqualityComparer<string>.Default.Equals(_location, other._location));
	}
    private VpnLocationCallback(VpnLocationCallback original)
		: base(original)
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		_location = original._location;
	}
    public VpnLocationCallback()
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		// An empty string makes a default instance print "Location = " and compare equal to other
		// default instances.
		_location = string.Empty;
	}
}
