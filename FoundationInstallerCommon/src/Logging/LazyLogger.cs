/*
 * Forwards log calls to a logger supplied later through Init; calls made before Init are dropped,
 * and calling Init again replaces the target.
 */
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Installer.Common.Logging
{
    public sealed class LazyLogger : ILogger
    {
        private ILogger? _logger;

        [MemberNotNull(nameof(_logger))]
        public void Init(ILogger logger)
        {
            _logger = logger;
        }

        public void Log(string message)
        {
            _logger?.Log(message);
        }

        public void Log(string format, params object?[] args)
        {
            _logger?.Log(format, args);
        }
    }
}
