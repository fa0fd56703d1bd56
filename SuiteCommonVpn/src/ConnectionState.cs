/*
 * Serializable connection states; Disconnected, being zero, is the default value.
 */
using System.Runtime.Serialization;

namespace Suite.Common.Vpn
{
	[DataContract]
	public enum ConnectionState
	{
		[EnumMember]
		Disconnected,
		[EnumMember]
		Connecting,
		[EnumMember]
		Connected,
		[EnumMember]
		Disconnecting
	}
}
