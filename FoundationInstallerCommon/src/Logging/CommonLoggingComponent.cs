/*
 * Registers the log-file path provider and the file-system logger as singletons, so every resolve
 * gets the same logger, and with it one log path and one write queue.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Installer.Common.Logging
{
    public sealed class CommonLoggingComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<ILogFilePathProvider, LogFilePathProvider>();

            registrar.RegisterSingleton<FileSystemLogger>();
        }
    }
}
