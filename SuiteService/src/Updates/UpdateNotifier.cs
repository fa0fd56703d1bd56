/*
 * Keeps a copy of the update notification app in an UpdateNotifications folder under the common
 * application data path. CleanNotifier and CreateNotifier both first kill running processes named
 * after the app and then delete that folder. CreateNotifier then copies the app from the executing
 * assembly's folder and returns the copy's path, or null when the copy fails. Errors from killing
 * processes and deleting the folder are logged and swallowed, so neither method throws for them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Foundation.Sdk;
using Foundation.Update;
using NLog;

namespace Suite.Service.Updates
{
  internal sealed class UpdateNotifier : IUpdateNotificator
  {
    private static readonly ILogger Logger;
    private readonly String _notificationDirectory;

    public UpdateNotifier(IPathCatalog pathCatalog) => _notificationDirectory = Path.Combine(path1: pathCatalog.ApplicationCommonDataPath, path2: "UpdateNotifications");

    public void CleanNotifier()
    {
      ControlUpdateNotificationClient();
      CleanNotifierData();
    }

    public String CreateNotifier()
    {
      // A running copy is killed before the folder is deleted and rewritten, because a running
      // process can keep its file in use.
      ControlUpdateNotificationClient();
      CleanNotifierData();
      try
      {
        return CreateUpdateNotificationClientFile();
      }
      catch (UpdateException ex)
      {
        Logger.Error(value: ex);
        // Callers get null rather than an exception when the app could not be placed.
        return null;
      }
    }

    private static void ControlUpdateNotificationClient()
    {
      // Process names carry no extension, so an app file named "Notifier.exe" is matched as
      // "Notifier".
      String fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path: FileNames.UpdateNotificationApp);
      try
      {
        // An exception from one kill ends the loop, so any later matching processes stay running.
        foreach (Process process in Process.GetProcessesByName(processName: fileNameWithoutExtension))
          process.Kill();
      }
      catch (Exception ex) when (ex is InvalidOperationException || ex is Win32Exception)
      {
        Logger.Error(ex, "Error killing processes " + fileNameWithoutExtension);
      }
    }

    private void CleanNotifierData()
    {
      // A missing folder is simply skipped.
      if (!Directory.Exists(path: _notificationDirectory))
        return;
      try
      {
        Directory.Delete(path: _notificationDirectory, recursive: true);
      }
      catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
      {
        Logger.Error(ex, "Can't delete: " + _notificationDirectory);
      }
    }

    private String CreateUpdateNotificationClientFile()
    {
      String directoryName = Path.GetDirectoryName(path: Assembly.GetExecutingAssembly().Location);
      // Location can be empty, for example for an assembly loaded from bytes, and then no source
      // folder can be built.
      if (String.IsNullOrWhiteSpace(value: directoryName))
        throw new UpdateException(message: "application execution folder is not valid.");
      String sourceFileName = Path.Combine(path1: directoryName, path2: FileNames.UpdateNotificationApp);
      String destFileName = Path.Combine(path1: _notificationDirectory, path2: FileNames.UpdateNotificationApp);
      try
      {
        Directory.CreateDirectory(path: _notificationDirectory);
        // CreateDirectory does nothing when the folder exists, and overwrite replaces any stale
        // copy.
        File.Copy(sourceFileName: sourceFileName, destFileName: destFileName, overwrite: true);
      }
      catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
      {
        throw new UpdateException(message: "Can't copy notification app to temp folder.", innerException: ex);
      }
      return destFileName;
    }

    static UpdateNotifier() => Logger = LogManager.GetCurrentClassLogger();
  }
}
