/*
 * Routes a dispatcher's unhandled exceptions to ExceptionPolicy.ReportDispatcherException. Attach
 * and Detach add and remove the same static handler.
 */
namespace Foundation.Sdk.Presentation.Diagnostics
{
  using System.Diagnostics;
  using System.Windows.Threading;
  using Annotations;
  using Foundation.Common.Diagnostics;


  public static class DispatcherExceptionPolicy
  {
    public static void Attach(Dispatcher dispatcher)
    {
      Check.NotNull(dispatcher, nameof(dispatcher));

      dispatcher.UnhandledException += OnUnhandledException;
    }


    public static void Detach(Dispatcher dispatcher)
    {
      Check.NotNull(dispatcher, nameof(dispatcher));

      dispatcher.UnhandledException -= OnUnhandledException;
    }


    private static void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs exception)
    {
      // With a debugger attached, the exception stays unhandled and keeps propagating. Otherwise
      // it is marked handled, and the dispatcher keeps running.
      if (!Debugger.IsAttached) {
        exception.Handled = true;
      }

      ExceptionPolicy.ReportDispatcherException(exception.Exception);
    }
  }
}
