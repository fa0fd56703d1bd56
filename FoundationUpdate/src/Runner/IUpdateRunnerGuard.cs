namespace Foundation.Update.Runner
{
    /// <summary>
    /// Decides whether an update may be installed now; every guard must allow it.
    /// </summary>
    public interface IUpdateRunnerGuard
    {
        /// <param name="reason">Why not, when not allowed; empty otherwise.</param>
        bool GetUpdateAllowed(out string reason);
    }
}
