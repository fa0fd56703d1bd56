using Foundation.Composition;
using Foundation.Common;
using Foundation.Common.Debugging;
using Foundation.Annotations;
using System.Diagnostics;
using System.Threading;
using System;

namespace Foundation.Diagnostics
{
    /// <summary>
    /// A service that emits quirks for initialization.
    /// </summary>
    [ForceAssemblyReference(typeof(Debugger))] // Required to initialize the ls_* environment variables
    internal sealed class ThrowExceptionFromQuirksService
        : IContainerScopeService
    {
        /// <inheritdoc />
        public void Initialize()
        {
            // Does nothing unless the quirk is set, so normal startups are unaffected.
            if (!ThrowExceptionOnStartup)
            {
                return;
            }

            // Start a task to throw after the Debugger attaches.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                // The five-second delay gives a debugger time to attach before the throw.
                Thread.Sleep(TIMEOUT);
                // An unhandled exception on a thread-pool thread terminates the process, which is
                // the point of this test switch.
                throw new InvalidOperationException("Throwing Exception On Startup because 'LS_THROW_EXCEPTION_ON_STARTUP' quirk was set.");
            });
        }

        private static readonly TimeSpan TIMEOUT = TimeSpan.FromSeconds(5);

        /// <summary>
        /// A missing quirk value counts as false.
        /// </summary>
        private static bool ThrowExceptionOnStartup => (bool)(Quirks.Instance.Get<Bool>("LS_THROW_EXCEPTION_ON_STARTUP").Value ?? (Bool)false);
    }
}
