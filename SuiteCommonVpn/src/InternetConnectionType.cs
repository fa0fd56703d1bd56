/*
 * Kinds of internet link, with Unknown as the zero default value.
 */
namespace Suite.Common.Vpn
{
	public enum InternetConnectionType
	{
		Unknown,
		Ethernet,
		WiFi
	}
}
