namespace Foundation.Common.Web.Constants
{
    /// <summary>
    /// Names of HTTP headers the API clients send.
    /// </summary>
    public static class HttpHeaders
    {
        public static class Authorization
        {
            public const string Name = "Authorization";
        }
    }
}
