namespace Foundation.Tracking
{
    /// <summary>
    /// Keys of the value providers that tracking reads.
    /// </summary>
    public static class KeyNames
    {
        /// <summary>
        /// The access token of the network (VPN) session.
        /// </summary>
        public const string NetworkAccessTokenKeyName = "NetworkAccessToken";
    }
}
