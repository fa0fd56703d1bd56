/*
 * Delivers one IPInformation value as a serializable Callback record. Equality and hashing combine
 * the base record's result with this field's default comparer. A new instance starts from
 * IPInformation.Empty, not the type's default value.
 */
using System;
using System.Runtime.Serialization;
using Suite.Common.Vpn.Communication.Callbacks;
using Foundation.Rpc;
using System.Text;
using System.Collections.Generic;

namespace Suite.Common.Vpn.Communication.Callbacks;

[DataContract]
public sealed record IPInformationCallback : Callback, IEquatable<IPInformationCallback>
{
    private readonly IPInformation _ipInformation;
    protected override Type EqualityContract
	{
		get
		{
			return typeof(IPInformationCallback);
		}
	}
    [DataMember]
	public IPInformation IPInformation
	{
		get
		{
			return _ipInformation;
		}
		init
		{
			_ipInformation = value;
		}
	}
    public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("IPInformationCallback");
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
		builder.Append("IPInformation = ");
		// Goes through Append(object), so a null value prints as nothing after "IPInformation = ".
		builder.Append((object)IPInformation);
		return true;
	}
    public override int GetHashCode()
	{
		return base.GetHashCode() * -1521134295 + EqualityComparer<IPInformation>.Default.GetHashCode(_ipInformation);
	}
    public bool Equals(IPInformationCallback? other)
	{
		// Field equality uses EqualityComparer<IPInformation>.Default, which calls the type's own
		// Equals.
		return (object)this == other || (base.Equals(other) && EqualityComparer<IPInformation>.Default.Equals(_ipInformation, other._ipInformation));
	}
    private IPInformationCallback(IPInformationCallback original)
		: base(original)
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		// The copy constructor takes the original's value as-is, and a with-expression can then
		// override it through the init setter.
		_ipInformation = original._ipInformation;
	}
    public IPInformationCallback()
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		// The public constructor sets Empty, so a callback built without an initializer holds
		// Empty for this field.
		_ipInformation = Suite.Common.Vpn.IPInformation.Empty;
	}
}
