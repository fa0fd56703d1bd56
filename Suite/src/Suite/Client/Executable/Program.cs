/*
 * Entry point that installs the exception policy and an unhandled-exception handler, sets up
 * logging and thread cultures, logs the command line and hands control to Bootstrapper. A failure
 * from the run is logged and rethrown, and the finally block always shuts down logging and removes
 * the handler and policy, in reverse order of setup.
 */
using Foundation.Common.Diagnostics;
using NLog;
using Suite.Common.Diagnostics;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Suite.Client.Executable;

internal static class Program
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public static async Task Main(string[] args)
    {
        ExceptionPolicy.Setup();
        ExceptionManager.AddExceptionHandler(ExceptionPolicyOnException);

        try
        {
            SetupLogging();
            // Done before any await so that threads without their own culture, such as thread-pool
            // continuations, use the same culture as this one.
            ApplyCurrentCultureToDefaultThreadCurrentCulture();
            Logger.Info(CultureInfo.InvariantCulture, "Executing application; commandLine={args}", args.Length > 0 ? string.Join(" ", args) : "<none>");

            await Bootstrapper.BootstrapAsync(args).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, CultureInfo.InvariantCulture, "oops");
            throw;
        }
        finally
        {
            Logger.Info("Shutting down logging");
            LogManager.Shutdown();
            // The handler is removed only after logging shuts down.
            ExceptionManager.RemoveExceptionHandler(ExceptionPolicyOnException);
            ExceptionPolicy.Teardown();
        }
    }

    private static void SetupLogging()
    {
        SuiteLogging.InitLogging();
        Logging.SetGlobalProperty("fingerprint", "ultra");
    }

    private static void ApplyCurrentCultureToDefaultThreadCurrentCulture()
    {
        var currentCulture = CultureInfo.CurrentUICulture;

        // Both defaults come from the UI culture, so number and date formatting follow the UI
        // language.
        CultureInfo.DefaultThreadCurrentCulture = currentCulture;
        CultureInfo.DefaultThreadCurrentUICulture = currentCulture;
    }

    private static void ExceptionPolicyOnException(ExceptionInfo exceptionInfo)
    {
        // Exception objects that are not Exception instances are ignored and not logged.
        if (exceptionInfo.ExceptionObject is Exception exception)
        {
            Logger.Error(exception, CultureInfo.InvariantCulture, "oops, something unhandled happened! Exception origin = {origin}", exceptionInfo.Origin);
            // Flushing writes the entry out before the process ends.
            LogManager.Flush();
        }
    }
}
