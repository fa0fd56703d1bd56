/*
 * Fans out unhandled AppDomain exceptions and unobserved task exceptions to a static set of
 * handlers. Setup subscribes to both runtime events and Teardown unsubscribes. Handlers are added
 * and removed separately, so they receive exceptions only between Setup and Teardown. Calling
 * Setup twice subscribes twice, and each exception is then delivered twice.
 */
using Foundation.Annotations;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Foundation.Installer.Common
{
    public static class ExceptionManager
    {
        public static void Setup()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        public static void Teardown()
        {
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        }

        public static void AddExceptionHandler(Action<Exception> handler)
        {
            Check.NotNull(handler, nameof(handler));

            Handlers += handler;
        }

        public static void RemoveExceptionHandler(Action<Exception> handler)
        {
            Check.NotNull(handler, nameof(handler));

            Handlers -= handler;
        }

        private static event Action<Exception>? Handlers;

        /// <summary>
        /// The null-conditional invoke makes this a no-op when no handler is registered.
        /// </summary>
        private static void HandleException(Exception exception) => Handlers?.Invoke(exception);

        private static void OnUnhandledException(object? sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject may be a non-Exception object, and such values are ignored.
            if (args.ExceptionObject is Exception exception)
            {
                HandleException(exception);
            }
        }

        private static void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs args)
        {
            // SetObserved stops the runtime from treating the task exception as unobserved. It is
            // skipped when a debugger is attached, but the handlers run in both cases.
            if (!Debugger.IsAttached)
            {
                args.SetObserved();
            }
            HandleException(args.Exception);
        }
    }
}
