namespace Calvotor.Aura.Communicator.Models
{
    /// <summary>
    /// The download result picks the merge type. Note that the numbering is offset from
    /// UpdateMergeType, for example DbUpdate is 2 here but 0 there.
    /// </summary>
    public enum UpdateDownloadStatus : int
    {
        None = 0,
        Error = 1,
        DbUpdate = 2,
        PatchUpdate = 3,
        DbPatchUpdate = 4,

        // The same codes under the names the engine updater uses.
        Unmodified = None,
        Failure = Error,
        PrepackChange = DbUpdate,
        PackageOutdated = PatchUpdate,
        Downloaded = DbPatchUpdate,
    }

    /// <summary>
    /// Do not cast directly from UpdateDownloadStatus, because the same names have different values
    /// in the two enums.
    /// </summary>
    public enum UpdateMergeType : int
    {
        DbUpdate = 0,
        PatchUpdate = 1,
        DbPatchUpdate = 2,

        // The same merges under the names the update merger and engine updater use.
        Db = DbUpdate,
        Patch = PatchUpdate,
        DbPatch = DbPatchUpdate,
        Basic = DbUpdate,
        Format = PatchUpdate,
        Standard = DbPatchUpdate,
    }
}
