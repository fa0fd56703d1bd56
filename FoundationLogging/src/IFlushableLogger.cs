using Microsoft.Extensions.Logging;

namespace Foundation.Logging
{
    /// <summary>
    /// A logger that can push what it has written to its targets on demand.
    /// </summary>
    public interface IFlushableLogger : ILogger
    {
        /// <summary>
        /// Returns once buffered log events are written.
        /// </summary>
        void Flush();
    }

    public interface IFlushableLogger<out TCategoryName> : IFlushableLogger, ILogger<TCategoryName>
    {
    }
}
