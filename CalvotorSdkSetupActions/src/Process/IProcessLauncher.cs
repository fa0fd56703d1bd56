namespace Calvotor.Sdk.Setup.Actions.Process
{
    /// <summary>
    /// Runs a program to its end; any failure throws.
    /// </summary>
    public interface IProcessLauncher
    {
        void Run(string file, string args, int timeoutMilliseconds);
    }
}
