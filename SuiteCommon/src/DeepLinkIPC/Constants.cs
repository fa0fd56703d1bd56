namespace Suite.Common.DeepLinkIPC
{
    internal static class Constants
    {
        /// <summary>
        /// The pipe over which a second start of the client hands a deep link to the running one.
        /// </summary>
        internal static class SuiteRestServer
        {
            public const string PipeName = "Suite.DeepLink";

            /// <summary>
            /// The group whose members (the users running the client) may use the pipe.
            /// </summary>
            public const string AppGroupIdentifier = "Users";
        }
    }
}
