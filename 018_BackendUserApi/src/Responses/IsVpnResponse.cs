namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the is_vpn endpoint.
    /// </summary>
    public class IsVpnResponse : BaseBackendResponse
    {
        /// <summary>
        /// Gets a flag that specifies whether the user has to do a vpn connection.
        /// </summary>
        public bool IsConnected { get; internal set; }
    }
}
