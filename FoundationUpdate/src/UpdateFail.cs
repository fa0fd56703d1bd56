namespace Foundation.Update
{
    /// <summary>
    /// Why an update did not install.
    /// </summary>
    public enum UpdateFail
    {
        /// <summary>
        /// Downloading or installing failed.
        /// </summary>
        Exception,

        /// <summary>
        /// The update is no longer offered.
        /// </summary>
        Revoked,
    }
}
