using System.Runtime.Serialization;

namespace Suite.Common.Vpn
{
	/// <summary>
	/// Only members marked EnumMember serialize over data contracts; a new reason without the
	/// attribute fails when sent between parts.
	/// </summary>
	[DataContract]
	public enum ConnectionFailedReason
	{
		[EnumMember]
		Unknown,
		[EnumMember]
		AdapterBusy,
		[EnumMember]
		AdapterDisabled,
		[EnumMember]
		AdapterRemoved,
		[EnumMember]
		HardwareDisabled,
		[EnumMember]
		AdapterError,
		[EnumMember]
		IPCollision,
		[EnumMember]
		Canceled,
		[EnumMember]
		VpnFailure
	}
}
