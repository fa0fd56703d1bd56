namespace Foundation.Bcl
{
    /// <summary>
    /// Left by the obfuscator in place of names it hid; decodes nothing and gives the text as it is.
    /// </summary>
    public static class Hash
    {
        public static string S(string value) => value;
    }
}
