namespace Foundation.Sdk.Presentation
{
    /// <summary>
    /// Resource keys of the theme colors shared by all modules.
    /// </summary>
    public static class SharedColors
    {
        public const string TextPrimaryColorKey = "TextPrimaryColor";

        public const string LinkPrimaryColorKey = "LinkPrimaryColor";
    }
}
