using System;

namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    /// <summary>
    /// Runs a command once the Security Center service is up.
    /// </summary>
    public interface IWscRelatedCommandExecutor
    {
        void Execute(Action command);
    }
}
