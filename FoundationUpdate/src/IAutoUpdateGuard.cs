namespace Foundation.Update
{
    /// <summary>
    /// Decides whether an update may install without the user; every guard must allow it.
    /// </summary>
    public interface IAutoUpdateGuard
    {
        bool GetAutoUpdateAllowed(IUpdateInfo updateInfo);
    }
}
