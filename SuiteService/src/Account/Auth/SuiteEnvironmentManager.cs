using System;
using Foundation.Common;
using Suite.Common;

namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Holds the environment the sessions sign in to, and tells when it changes.
    /// </summary>
    internal sealed class SuiteEnvironmentManager : ISuiteEnvironmentControl, ISuiteEnvironmentProvider
    {
        private readonly object _syncObject = new object();
        private SuiteEnvironment _environment = SuiteEnvironment.Default;

        public event EventHandler? EnvironmentChanged;

        public SuiteEnvironment Environment
        {
            get
            {
                // Reads take the same lock as writes, so a read never overlaps an assignment.
                lock (_syncObject)
                {
                    return _environment;
                }
            }
            set
            {
                lock (_syncObject)
                {
                    // Setting the current value again does nothing and raises no event.
                    if (_environment == value)
                    {
                        return;
                    }

                    _environment = value;
                }

                // Raised after the lock is released, so a handler can read Environment without
                // blocking. It may see a later value if another set ran in between.
                EnvironmentChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }
    }
}
