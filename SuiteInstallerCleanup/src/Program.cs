using System;
using System.Linq;
using System.Reflection;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using NLog;
using Suite.Installer.Cleanup.Operations;

namespace Suite.Installer.Cleanup
{
    /// <summary>
    /// The cleanup's start: "/bundle" adds the bundle uninstall, "/components" the uninstall of
    /// each package; every other operation always runs.
    /// </summary>
    internal static class Program
    {
        public static void Main(string[] args)
        {
            Logging.InitLogging();
            try
            {
                var bundleUninstall = args.Contains("/bundle", StringComparer.OrdinalIgnoreCase);
                var componentsUninstall = args.Contains("/components", StringComparer.OrdinalIgnoreCase);
                using var container = new SimpleInjectorCompositor()
                    .Create(Assembly.GetExecutingAssembly().GetName().Name)
                    .AddComponent(new InstallationCleanupComponent(bundleUninstall, componentsUninstall))
                    .AddComponent(registrar => registrar.RegisterSingleton<IOperationStateSetter, ConsoleOperationStateSetter>())
                    .Build();
                container.GetInstance<IInstallationCleanup>().CleanupInstallation();
            }
            finally
            {
                LogManager.Shutdown();
            }
        }
    }
}
