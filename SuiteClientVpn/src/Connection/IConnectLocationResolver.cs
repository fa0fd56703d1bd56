/*
 * Declares an internal contract whose one method returns a location code as a string.
 */
namespace Suite.Client.Vpn.Connection
{
    interface IConnectLocationResolver
    {
        string ResolveConnectLocationCode();
    }
}
