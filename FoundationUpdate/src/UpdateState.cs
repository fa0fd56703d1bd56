namespace Foundation.Update
{
    /// <summary>
    /// Where the application update stands.
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// Not checked yet.
        /// </summary>
        Unknown,

        /// <summary>
        /// No newer version is offered.
        /// </summary>
        None,

        Downloading,

        /// <summary>
        /// A newer version is downloaded and waits to be installed.
        /// </summary>
        Available,

        /// <summary>
        /// A newer version is downloaded, but installing it is not allowed at the moment.
        /// </summary>
        Postponed,

        Installing,
    }
}
