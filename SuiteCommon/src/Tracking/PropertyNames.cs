namespace Suite.Common.Tracking
{
    /// <summary>
    /// Names of the global properties the suite adds to every tracked event.
    /// </summary>
    internal static class PropertyNames
    {
        public const string UserId = "user_id";

        public const string Environment = "environment";
    }
}
