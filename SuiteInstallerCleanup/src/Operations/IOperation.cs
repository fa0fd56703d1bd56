namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// One step of the cleanup.
    /// </summary>
    public interface IOperation
    {
        string OperationName { get; }

        void Execute();
    }
}
