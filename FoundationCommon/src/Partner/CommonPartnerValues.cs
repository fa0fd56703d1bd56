namespace Foundation.Common.Partner
{
    /// <summary>
    /// Names of the partner values kept in the value provider catalog.
    /// </summary>
    public static class CommonPartnerValues
    {
        /// <summary>The partner backend's access token of the signed-in account.</summary>
        public const string ACCESS_TOKEN = "Partner.AccessToken";
    }
}
