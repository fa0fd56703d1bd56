namespace Foundation.Errors
{
    /// <summary>
    /// HRESULT values as the installer engine reports them.
    /// </summary>
    public static class Hresult
    {
        /// <summary>
        /// The operation succeeded.
        /// </summary>
        public const int S_OK = 0;
    }
}
