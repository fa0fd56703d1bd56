namespace Suite.Client.Localization
{
    /// <summary>
    /// Texts of the client's pages, grouped by page.
    /// </summary>
    internal static class Text
    {
        public static class PrivacyView
        {
            public static string NoActiveTabError => "Open a browser tab first, then try again.";
        }
    }
}
