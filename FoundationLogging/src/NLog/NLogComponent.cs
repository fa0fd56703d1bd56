using Foundation.Annotations;
using Foundation.Composition;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;

namespace Foundation.Logging.NLog
{
    /// <summary>
    /// Provides <see cref="ILoggerFactory"/>, <see cref="ILogger{TCategoryName}"/> and
    /// <see cref="IFlushableLogger{TCategoryName}"/>, all writing through NLog.
    /// </summary>
    public sealed class NLogComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // The factory goes to the process-wide NLog configuration (see
            // Foundation.Common.Diagnostics.Logging).
            registrar.RegisterSingleton<ILoggerFactory>(_ => new NLogLoggerFactory());
            registrar.RegisterSingleton(typeof(ILogger<>), typeof(Logger<>));
            registrar.RegisterSingleton(typeof(IFlushableLogger<>), typeof(FlushableLogger<>));
        }
    }
}
