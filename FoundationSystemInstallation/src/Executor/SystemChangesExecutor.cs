/*
 * Runs the given action at once on the caller's thread, so its exceptions reach the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Foundation.SystemInstallation.Executor;

namespace Foundation.SystemInstallation.Executor
{
    internal class SystemChangesExecutor
        : ISystemChangesExecutor
    {
        #region ISystemChangesExecutor Implementation
		
        public void Execute (Action action)
        {
            action.Invoke ();
        }

        #endregion
    }
}
