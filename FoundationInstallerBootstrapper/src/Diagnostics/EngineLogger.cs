/*
 * Sends every log message to the bootstrapper engine's log at Error level, whatever the message.
 * The format overload renders the text itself, then goes through the plain-string overload.
 */
using System.Globalization;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;
using BootstrapperEngine = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine;
using BootstrapperLogLevel = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel;

namespace Foundation.Installer.Bootstrapper.Diagnostics
{
  internal sealed class EngineLogger : ILogger
  {
    private readonly BootstrapperEngine _engine;

    public EngineLogger([NotNull] BootstrapperEngine engine) =>
      _engine = Check.NotNull(engine, nameof(engine));

    public void Log(string message) =>
      _engine.Log(BootstrapperLogLevel.Error, message);

    public void Log(string format, params object[] args)
    {
      // Invariant culture keeps numbers and dates formatted the same on every machine.
      var formattedMessage = string.Format(CultureInfo.InvariantCulture, format, args);
      Log(formattedMessage);
    }
  }
}
