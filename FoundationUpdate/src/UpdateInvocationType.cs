namespace Foundation.Update
{
    /// <summary>
    /// Who started an update install.
    /// </summary>
    public enum UpdateInvocationType
    {
        /// <summary>
        /// The user asked for it.
        /// </summary>
        User,

        /// <summary>
        /// The updater installed on its own, without asking.
        /// </summary>
        SilentAutomatic,
    }
}
