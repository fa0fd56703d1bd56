/*
 * Context logger whose prefix is the simple name of TContext.
 */
namespace Foundation.Installer.Common.Logging
{
    internal sealed class ContextLogger<TContext> : ContextLogger
    {
        public ContextLogger(ILogger logger) : base(typeof(TContext).Name, logger)
        {
        }
    }
}
