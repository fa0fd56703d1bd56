/*
 * Starts an external notifier process when the launch parameters name one, and kills it again on
 * dispose. Initialize launches it and only logs a failure, so a missing or broken notifier does
 * not stop the run. Dispose looks processes up by the executable's file name, so every running
 * process with that name is killed, not only the one started here. Only process-state and Win32
 * errors from killing are logged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Process;
using Foundation.Composition;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Headless
{
  internal class HeadlessProgressService : IContainerScopeService
  {
    /// <summary>
    /// A null NotifierPath means no notifier; both start and stop then do nothing.
    /// </summary>
    private readonly LaunchParameters _launchParameters;
    private readonly ILogger _logger;

    public HeadlessProgressService(
      LaunchParameters launchParameters,
      [NotNull] ILogger logger)
    {
      Check.NotNull(logger, nameof(logger));
      Check.NotNull(launchParameters, nameof(launchParameters));
      _launchParameters = launchParameters;
      _logger = logger;
    }

    public void Dispose() => TerminateNotifierProcessSafe();

    public void Initialize()
    {
      try
      {
        StartProgressNotifier();
      }
      catch (InvalidOperationException exception)
      {
        // Catches the wrapped start failure only, so Initialize completes without a notifier.
        _logger.Log(exception.ToString());
      }
    }

    private void StartProgressNotifier()
    {
      string notifierPath = _launchParameters.NotifierPath;
      if (notifierPath is not null)
      {
        try
        {
          // An interactive session starts the notifier directly without the shell; otherwise
          // StartProcessAsCurrentUser is used instead.
          if (Environment.UserInteractive)
          {
            var startInfo = new ProcessStartInfo(notifierPath) { UseShellExecute = false };
            // Disposing the Process only releases the handle; the notifier keeps running until
            // Dispose kills it by name.
            using (Process.Start(startInfo))
            {
            }
          }
          else
          {
            ProcessExtensions.StartProcessAsCurrentUser(notifierPath);
          }
        }
        catch (Exception exception)
        {
          // Every start failure is wrapped as InvalidOperationException so Initialize's single
          // catch covers it.
          throw new InvalidOperationException("Failed to start notifier process", exception);
        }
      }
    }

    private void TerminateNotifierProcessSafe()
    {
      string notifierPath = _launchParameters.NotifierPath;
      if (notifierPath is not null)
      {
        // GetProcessesByName expects the name without extension, e.g. a path ending in
        // notifier.exe gives "notifier".
        string notifierName = Path.GetFileNameWithoutExtension(notifierPath);
        try
        {
          var notifiers = Process.GetProcessesByName(notifierName);
          try
          {
            foreach (var notifier in notifiers)
            {
              notifier.Kill();
            }
          }
          finally
          {
            // Each Process object is disposed even when a Kill throws partway through the loop.
            notifiers.DisposeAll();
          }
        }
        catch (Exception exception) when (exception is InvalidOperationException or Win32Exception)
        {
          _logger.Log($"Failed to stop process '{notifierName}'.");
        }
      }
    }
  }
}
