using Foundation.Common.Debugging;
using Foundation.Composition;
using NLog;

namespace Suite.Common
{
    /// <summary>
    /// Notes in the log, when the scope starts, whether debug quirks are in effect, so a log tells
    /// which runs they altered.
    /// </summary>
    internal sealed class QuirksLoggingService : IContainerScopeService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public void Initialize()
        {
            if (Quirks.Instance.IsEnabled)
            {
                Logger.Warn("Quirks are enabled");
            }
            else
            {
                Logger.Info("Quirks are disabled");
            }
        }
    }
}
