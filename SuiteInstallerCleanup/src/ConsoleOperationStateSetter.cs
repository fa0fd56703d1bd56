using System;
using Suite.Installer.Cleanup.Operations;

namespace Suite.Installer.Cleanup
{
    /// <summary>
    /// Shows the cleanup's progress on the console it runs in.
    /// </summary>
    internal sealed class ConsoleOperationStateSetter : IOperationStateSetter
    {
        public void SetState(string state)
        {
            Console.WriteLine(state);
        }
    }
}
