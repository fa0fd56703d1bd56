namespace Foundation.AuraPlatform
{
    /// <summary>
    /// Names of the credential headers the platform's APIs read.
    /// </summary>
    public static class AuthorizationKind
    {
        /// <summary>
        /// The header that carries the signed-in user's token (a JWT) to the antivirus API.
        /// </summary>
        public const string JwtBearerPrefix = "Bearer";
    }

    /// <summary>
    /// Names of the headers that tell the platform which product and version is calling.
    /// </summary>
    public static class ApprodSdkHeaders
    {
        public const string SubProduct = "X-Sub-Product";

        public const string ProductVersion = "X-Product-Version";
    }
}
