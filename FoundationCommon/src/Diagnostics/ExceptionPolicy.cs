using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Where exceptions are reported: caught ones by the code that caught them, unhandled and
    /// unobserved ones through the hooks that <see cref="Setup"/> installs. Every report goes to
    /// <see cref="ExceptionManager"/>, which previews it and hands it to the registered handlers.
    /// </summary>
    public static class ExceptionPolicy
    {
        private static int s_setupCount;

        /// <summary>
        /// Hooks the app domain's unhandled and the task scheduler's unobserved exceptions. Calls
        /// nest: only the first hooks, and only the matching last <see cref="Teardown"/> unhooks.
        /// </summary>
        public static void Setup()
        {
            if (Interlocked.Increment(ref s_setupCount) != 1)
            {
                return;
            }

            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        public static void Teardown()
        {
            if (Interlocked.Decrement(ref s_setupCount) != 0)
            {
                return;
            }

            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        }

        /// <summary>
        /// Reports a caught exception; the details, when given, are attached to the report.
        /// </summary>
        public static void ReportException(
            Exception exception,
            IDictionary<string, object>? details = null,
            [CallerMemberName] string? memberName = null,
            [CallerFilePath] string? filePath = null,
            [CallerLineNumber] int lineNumber = 0)
        {
            Check.NotNull(exception, nameof(exception));

            var info = new ExceptionInfo(exception, ExceptionPath.Reported, GetOrigin(memberName, filePath, lineNumber));
            if (details != null)
            {
                foreach (var pair in details)
                {
                    info[pair.Key] = pair.Value;
                }
            }

            ExceptionManager.HandleException(info);
        }

        public static void ReportException(ExceptionInfo info)
        {
            Check.NotNull(info, nameof(info));

            ExceptionManager.HandleException(info);
        }

        /// <summary>
        /// Reports an exception left unhandled on a dispatcher.
        /// </summary>
        public static void ReportDispatcherException(Exception exception)
        {
            Check.NotNull(exception, nameof(exception));

            ExceptionManager.HandleException(new ExceptionInfo(exception, ExceptionPath.Dispatcher, null));
        }

        private static string? GetOrigin(string? memberName, string? filePath, int lineNumber)
        {
            if (string.IsNullOrEmpty(memberName))
            {
                return null;
            }

            return string.IsNullOrEmpty(filePath)
                ? memberName
                : string.Format(CultureInfo.InvariantCulture, "{0} ({1}:{2})", memberName, System.IO.Path.GetFileName(filePath), lineNumber);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            ExceptionManager.HandleException(new ExceptionInfo(args.ExceptionObject, ExceptionPath.Unhandled, null));
        }

        private static void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs args)
        {
            // Outside a debugger the exception is marked observed, so the runtime's escalation
            // policy does not apply; under a debugger it is left unobserved.
            if (!Debugger.IsAttached)
            {
                args.SetObserved();
            }

            ExceptionManager.HandleException(new ExceptionInfo(args.Exception, ExceptionPath.UnobservedTask, null));
        }
    }
}
