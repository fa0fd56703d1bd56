/*
 * Gives the operations derived from it one Execute entry point that writes Trace entries around
 * the subclass's ExecuteCore. The end entry comes from the action passed to Disposable.Create. The
 * using block disposes that object after ExecuteCore returns or throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Foundation.Common;
using NLog;

namespace Suite.Installer.Cleanup.Operations
{
    internal abstract class OperationBase : IOperation
    {
        [SuppressMessage("ReSharper", "StaticMemberInGenericType")]
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defaults to the runtime type name, so DeleteSuiteFilesOperation logs
        /// "DeleteSuiteFilesOperation start" and "DeleteSuiteFilesOperation end".
        /// </summary>
        public virtual string OperationName => GetType().Name;

        public void Execute()
        {
            using (TraceOperation())
            {
                ExecuteCore();
            }
        }

        private IDisposable TraceOperation()
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0} start", OperationName);
            return Disposable.Create(() =>
            {
                Logger.Trace(CultureInfo.InvariantCulture, "{0} end", OperationName);
            });
        }

        protected abstract void ExecuteCore();
    }
}
