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
		VpnFailure,
		/// <summary>
		/// The service's names: a cancelled attempt, a failed connection, and the tunnel adapter's
		/// faults (AdapterError covers a driver not installed, outdated or failing).
		/// </summary>
		[EnumMember]
		UserCanceled = Canceled,
		[EnumMember]
		ConnectionFailed = VpnFailure,
		[EnumMember]
		VpnAdapterNotInstalled = AdapterError,
		[EnumMember]
		VpnAdapterOutdated = AdapterError,
		[EnumMember]
		VpnAdapterMalfunction = AdapterError,
		[EnumMember]
		VpnAdapterIpNotObtained = AdapterError,
		[EnumMember]
		VpnAdapterNotFound = AdapterRemoved,
		[EnumMember]
		VpnAdapterUnknownError = AdapterError
	}
}
