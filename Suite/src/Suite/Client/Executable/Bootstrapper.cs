/*
 * Builds a composition container from several components, resolves the registered IStartup and
 * runs it with the command-line arguments. The container holds an optional dispose tracer (only
 * when the trace-dispose quirk is on), NLog, single-instance support, the parsed command line as
 * an instance, and one IStartup implementation picked from the arguments. The container is
 * disposed asynchronously when the run ends; on failure the exception is reported, the container
 * is disposed and the exception is rethrown.
 */
using Foundation.Annotations;
using Foundation.Common.Debugging;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.DisposeTracing.Harmony;
using Foundation.Logging.NLog;
using Foundation.Sdk;
using Foundation.Sdk.SingleInstance;
using NLog;
using Suite.Client.Executable.Startup;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Suite.Client.Executable;

public static class Bootstrapper
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public static async Task BootstrapAsync(string[] args)
    {
        Logger.Info("Executing application bootstrapper");

        Check.NotNull(args, nameof(args));

        var commandLine = new RawCommandLine(args);

        Logger.Info("Creating composition container");

        // The builder is named after the executing assembly's name.
        var builder = new SimpleInjectorCompositor().Create(Assembly.GetExecutingAssembly().GetName().Name);

        var compositionContainer = builder
            .AddComponent(CompositionComponent.Create(registrar =>
            {
                // The dispose tracer is added only when this quirk is enabled; otherwise this
                // component registers nothing.
                if (Quirks.Instance.IsTraceDispose())
                {
                    registrar.AddComponent<DisposeTracerComponent>();
                }
            }))
            .AddComponent<NLogComponent>()
            .AddComponent<SingleInstanceComponent>()
            .AddComponent(CompositionComponent.Create(registrar => registrar.RegisterInstance(commandLine)))
            .ApplyDebugTweaks(commandLine)
            .Build();

        await using (compositionContainer.ConfigureAwait(false))
        {
            try
            {
                Logger.Info("Starting application");
                // Resolves whichever IStartup ApplyDebugTweaks registered and passes it the raw
                // args, not the parsed command line.
                await compositionContainer.GetInstance<IStartup>().ExecuteAsync(args).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ExceptionPolicy.ReportException(e);
                compositionContainer?.Dispose();
                // Rethrowing lets Program.Main log the failure and run its own teardown.
                throw;
            }
        }
    }

    private static ICompositionContainerBuilder ApplyDebugTweaks(this ICompositionContainerBuilder builder,
        RawCommandLine commandLine)
    {
        // Exactly one IStartup registration is added: UninstallStartup when the command line's
        // Arguments contain "uninstall", otherwise MainApplicationStartup.
        return commandLine.Arguments.Contains("uninstall")
            ? builder.AddComponent(CompositionComponent.Create(registrar => registrar.RegisterSingleton<IStartup, UninstallStartup>()))
            : builder.AddComponent(CompositionComponent.Create(registrar => registrar.RegisterSingleton<IStartup, MainApplicationStartup>()));
    }
}
