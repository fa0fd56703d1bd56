namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Shows what the cleanup is doing now.
    /// </summary>
    public interface IOperationStateSetter
    {
        void SetState(string state);
    }
}
