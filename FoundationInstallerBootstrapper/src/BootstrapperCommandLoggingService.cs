/*
 * Writes the bootstrapper command to the log once, when the container scope initializes this
 * service.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common.Logging;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Foundation.Installer.Bootstrapper;

internal sealed class BootstrapperCommandLoggingService : IContainerScopeService
{
    private readonly IBootstrapperCommand _bootstrapperCommand;
    private readonly ILogger _logger;

    public BootstrapperCommandLoggingService(
        [NotNull] IBootstrapperCommand bootstrapperCommand,
        [NotNull] ILogger logger)
    {
        Check.NotNull(bootstrapperCommand, nameof(bootstrapperCommand));
        Check.NotNull(logger, nameof(logger));
        this._bootstrapperCommand = bootstrapperCommand;
        this._logger = logger;
    }

    /// <summary>
    /// The command is passed as a format argument, so the log shows its ToString output; for the
    /// record implementation, that lists every public property.
    /// </summary>
    public void Initialize() => this._logger.Log("{0}", this._bootstrapperCommand);
}
