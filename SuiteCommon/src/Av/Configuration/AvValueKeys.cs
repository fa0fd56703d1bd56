namespace Suite.Common.Av.Configuration
{
    /// <summary>
    /// Keys of the values the antivirus reads from the value providers.
    /// </summary>
    public static class AvValueKeys
    {
        public const string AuthState = Suite.Common.Account.AuthState.Key;
    }
}
