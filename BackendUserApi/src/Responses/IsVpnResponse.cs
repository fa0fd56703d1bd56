/*
 * Carries a single IsConnected flag, which has no DataMember.
 */
namespace Backend.UserApi.Responses;

public class IsVpnResponse : BaseBackendResponse
{
    public IsVpnResponse() : base() { }
    public bool IsConnected { get; internal set; }
}
