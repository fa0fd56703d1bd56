namespace Foundation.Update
{
    /// <summary>
    /// A downloaded update, as the guards see it.
    /// </summary>
    public interface IUpdateInfo
    {
        UpdateDetails Details { get; }

        /// <summary>
        /// The downloaded installer.
        /// </summary>
        string InstallerPath { get; }
    }
}
