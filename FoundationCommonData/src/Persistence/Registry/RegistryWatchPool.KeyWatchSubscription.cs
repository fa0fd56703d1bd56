using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Foundation.Annotations;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace Foundation.Common.Data.Persistence.Registry;

public sealed partial class RegistryWatchPool
{
 private sealed partial class KeyWatchSubscription
 {
  private const int KeyNotify = 0x0010;
  private const int RegNotifyChangeName = 0x00000001;
  private const int RegNotifyChangeLastSet = 0x00000004;

  /// <summary>
  /// Opens the watched key for change notification. The notification itself is armed by
  /// <see cref="ReRegister"/> on the watch pool thread, which outlives the subscriber's thread, so
  /// a new subscription starts out needing registration.
  /// </summary>
  public KeyWatchSubscription(IRegistryKey registryKey, Action<Exception> notifyOnError)
  {
   Check.NotNull(registryKey, nameof(registryKey));
   Check.NotNull(notifyOnError, nameof(notifyOnError));

   _key = registryKey.Name;
   _view = registryKey.View;
   _notifyOnError = notifyOnError;
   _subscriptions = new List<VolatileSubscription>();
   _subscriptionsLock = new object();

   ParseFullRegistryPath(_key, out var root, out var registryPath);

   // 0x0100 and 0x0200 are the Win32 KEY_WOW64_64KEY and KEY_WOW64_32KEY flags, so the native
   // handle opens the same registry view as the wrapped key.
   var samDesired = KeyNotify | (_view == RegistryView.Registry64 ? 0x0100 : _view == RegistryView.Registry32 ? 0x0200 : 0);
   int error;
   try
   {
    error = RegOpenKeyEx(root, registryPath, 0, samDesired, out _safeRegistryHandle);
   }
   catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
   {
    // Wrapped as DataAccessException so that RegistryDataContainer's subscribe path reports it
    // instead of failing.
    throw new DataAccessException(string.Format(CultureInfo.InvariantCulture, "Registry key '{0}' cannot be watched on this system.", _key), e);
   }

   if (error != 0)
   {
    _safeRegistryHandle?.Dispose();
    throw new DataAccessException(string.Format(CultureInfo.InvariantCulture, "Registry key '{0}' could not be opened for watching.", _key), new Win32Exception(error));
   }

   _notifyEvent = new AutoResetEvent(false);
   _registerEvent = new AutoResetEvent(false);
   // Not once-only: OnChanged runs on a thread-pool thread each time _notifyEvent is signaled,
   // until Dispose unregisters it.
   _registeredWaitHandle = ThreadPool.RegisterWaitForSingleObject(_notifyEvent, OnChanged, null, Timeout.Infinite, false);

   NeedsReRegister = true;
  }

  /// <summary>
  /// Arms the one-shot change notification of the key again; it signals <c>_notifyEvent</c> on
  /// the next change of a value or subkey name.
  /// </summary>
  public void ReRegister()
  {
   // Cleared before arming, so a change that fires during the call sets the flag again and is not
   // lost.
   NeedsReRegister = false;

   // Watches this key only, not its subkeys. Because the call is asynchronous, it returns at once
   // and the event is signaled later.
   var error = RegNotifyChangeKeyValue(_safeRegistryHandle, false, RegNotifyChangeName | RegNotifyChangeLastSet, _notifyEvent.SafeWaitHandle, true);
   if (error != 0)
   {
    // Set again so the worker retries on a later pass.
    NeedsReRegister = true;
    throw new DataAccessException(string.Format(CultureInfo.InvariantCulture, "Changes to registry key '{0}' could not be watched.", _key), new Win32Exception(error));
   }

   InstanceLogger.Trace(CultureInfo.InvariantCulture, "Watching the registry '{0}' for changes", _key);
  }

  [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyExW")]
  private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, int options, int samDesired, out SafeRegistryHandle result);

  [DllImport("advapi32.dll")]
  private static extern int RegNotifyChangeKeyValue(SafeRegistryHandle hKey, bool watchSubtree, int notifyFilter, SafeWaitHandle hEvent, bool asynchronous);
 }
}
