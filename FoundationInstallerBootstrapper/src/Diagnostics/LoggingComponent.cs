/*
 * Wires up logging. The engine logger becomes the ILogger, and the quirks condition is registered.
 * ILogger is then decorated with CompositeLogger, which writes to the engine logger and also to a
 * file system logger that only writes when the quirks condition holds.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using static Foundation.Installer.Common.Logging.LoggerExtensions;

namespace Foundation.Installer.Bootstrapper.Diagnostics
{
  internal sealed class LoggingComponent : ICompositionComponent
  {
    public void Register([NotNull] ICompositionRegistrar registrar)
    {
      Check.NotNull(registrar, nameof(registrar));

      registrar.RegisterSingleton<ILogger, EngineLogger>();
      registrar.RegisterSingleton<IQuirksCondition, QuirksCondition>();

      // The decorator must come after the base ILogger registration, since CompositeLogger takes
      // the existing ILogger as its first argument.
      registrar.RegisterSingletonDecorator<ILogger, CompositeLogger>();
      registrar.RegisterSingleton<FileSystemLogger>();
    }

    private sealed class CompositeLogger : ILogger
    {
      private readonly ILogger _logger;

      /// <summary>
      /// WithCondition gates only the file logger; engine output keeps flowing when the condition
      /// is false.
      /// </summary>
      public CompositeLogger(ILogger logger, FileSystemLogger fileSystemLogger, IQuirksCondition condition) =>
        _logger = logger.Compose(fileSystemLogger.WithCondition(condition));

      public void Log(string message) => _logger.Log(message);

      public void Log(string format, params object[] args) => _logger.Log(format, args);
    }
  }
}
