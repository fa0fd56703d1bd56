/*
 * Watches registry keys for changes on one background thread and calls back the subscribers of a
 * key when it changes. Watches are shared per (view, key name) pair in a concurrent dictionary, so
 * callers watching the same key reuse one KeyWatchSubscription. The pool thread loops: it calls
 * ReRegister on each subscription flagged by a change, blocks until a subscription's register
 * event, the cancel event or the pool-wide re-register event is signaled, then removes and
 * disposes subscriptions left with no subscribers. Errors from callbacks and re-registration go to
 * the OnError event instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Interop;
using Foundation.Common.Reflection;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using NLog;

namespace Foundation.Common.Data.Persistence.Registry;

public sealed partial class RegistryWatchPool : IRegistryWatchPool, IDisposable
{
 private readonly Thread _watchPool;

 private readonly ManualResetEvent _canceled;
 private readonly AutoResetEvent _needsReRegister;
 /// <summary>
 /// Keyed by view as well as name, so the same path opened under different registry views gets
 /// separate watches.
 /// </summary>
 private readonly ConcurrentDictionary<(RegistryView View, string Key), KeyWatchSubscription>
  _watchedKeys = new();
 private bool _disposed;
 private ErrorEventHandler _onError;

 public RegistryWatchPool()
 {
  _needsReRegister = new AutoResetEvent(false);
  _canceled = new ManualResetEvent(false);

  _watchPool = new Thread(DoWatches) {Name = Namespace.Of<RegistryWatchPool>(), IsBackground = true};
  _watchPool.Start();
 }

 public event ErrorEventHandler OnError
 {
  add
  {
   var handler = _onError;

   ErrorEventHandler original;
   ErrorEventHandler newHandler;

   // Retries until no other thread replaced _onError between the read and the swap, so concurrent
   // add calls never lose a handler.
   do
   {
    original = handler;
    newHandler = (ErrorEventHandler) Delegate.Combine(original, value);
   } while ((object) (handler = Interlocked.CompareExchange(ref _onError, newHandler, original)) != original);
  }
  remove
  {
   var handler = _onError;

   ErrorEventHandler original;
   ErrorEventHandler newHandler;

   do
   {
    original = handler;
    newHandler = (ErrorEventHandler) Delegate.Remove(original, value);
   } while ((object) (handler = Interlocked.CompareExchange(ref _onError, newHandler, original)) != original);
  }
 }

 public IDisposable SubscribeToChanges(IRegistryKey registryKey, Action onValueChanged)
 {
  Check.NotNull(registryKey, nameof(registryKey));

  KeyWatchSubscription watch = null;
  // If another thread adds the key first, GetOrAdd returns that thread's watch, and the one this
  // call built is disposed on the next line.
  var res = _watchedKeys.GetOrAdd((registryKey.View, registryKey.Name),
                                  _ => watch = new KeyWatchSubscription(registryKey, ReportError));

  if (watch != res) watch?.Dispose();

  // Wakes the pool thread so it rebuilds its wait set and includes a newly added key's register
  // event.
  _needsReRegister.Set();

  return res.Subscribe(onValueChanged);
 }

 public void Dispose()
 {
  if (_disposed) return;
  _disposed = true; // Abort watching operations

  _canceled.Set();
  // The thread must exit before the events are disposed, because it may still be waiting on them.
  _watchPool.Join(); // Wait for the watch pool thread to exit

  _canceled.Dispose(); // And only then release the manual reset event
  _needsReRegister.Dispose(); // As well as the event for re-registration
 }

 private void DoWatches()
 {
  // Polls the cancel event without blocking; the loop ends once Dispose sets it.
  while (!_canceled.WaitOne(0, true))
  {
   try
   {
    // Values is a snapshot, so keys added later only enter the wait set after _needsReRegister
    // wakes the thread for another pass.
    var subscriptions = _watchedKeys.Values;

    foreach (var subscription in subscriptions.Where(subscription => subscription.NeedsReRegister))
     try
     {
      subscription.ReRegister();
     }
     catch (Exception ex)
     {
      ReportError(ex);
     }

    // Returns as soon as any handle is signaled: a key changed or lost its last subscriber,
    // Dispose was called, or a key was subscribed.
    WaitHandle.WaitAny(subscriptions
                      .Select(subscription => subscription.NeedsReRegisterEvent)
                      .Append(_canceled)
                      .Append(_needsReRegister)
                      .ToArray());

    // Remove keys that no longer have any subscribers
    foreach (var subscription
             in subscriptions.Where(subscription => subscription.NeedsCleanup))
     if (_watchedKeys.TryRemove((subscription.View, subscription.Key), out var res))
      res.Dispose();
   }
   catch (Exception ex)
   {
    // Caught so one failing pass does not end the watch thread.
    ReportError(ex);
   }
  }
 }

 private void ReportError(Exception ex)
 {
  // Runs on the pool thread or, through _notifyOnError, on the thread that delivers change
  // notifications.
  _onError?.Invoke(this, new ErrorEventArgs(ex));
 }

 private sealed partial class KeyWatchSubscription : IDisposable
 {
  private static readonly ILogger InstanceLogger = LogManager.GetCurrentClassLogger();
  private readonly string _key;
  private readonly Action<Exception> _notifyOnError;
  private readonly RegisteredWaitHandle _registeredWaitHandle;
  private readonly AutoResetEvent _notifyEvent;
  private readonly AutoResetEvent _registerEvent;
  private readonly SafeRegistryHandle _safeRegistryHandle;
  private readonly List<VolatileSubscription> _subscriptions;
  private readonly object _subscriptionsLock;
  private bool _needsReRegister;
  private readonly RegistryView _view;
  private bool _needsCleanup;

  public WaitHandle NeedsReRegisterEvent => _registerEvent;
  public RegistryView View => _view;
  public string Key => _key;

  /// <summary>
  /// Written by the change callback and read by the pool thread, hence the volatile access.
  /// </summary>
  public bool NeedsReRegister
  {
   get => Volatile.Read(ref _needsReRegister);
   private set => Volatile.Write(ref _needsReRegister, value);
  }

  public bool NeedsCleanup
  {
   get => _needsCleanup;
   private set => _needsCleanup = value;
  }

  public void Dispose()
  {
   InstanceLogger.Trace(CultureInfo.InvariantCulture, "Releasing notifications for the registry '{0}'", _key);

   _registeredWaitHandle.Unregister(NeedsReRegisterEvent);
   _safeRegistryHandle.Dispose();
   _notifyEvent.Dispose();
   _registerEvent.Dispose();
  }

  public IDisposable Subscribe(Action onValueChanged)
  {
   // Lets the watch pool thread to know whether it can dispose the subscription
   var res = new VolatileSubscription(onValueChanged, DoUnsubscribe);

   lock (_subscriptionsLock)
   {
    _subscriptions.Add(res);
    // Reset under the same lock as DoUnsubscribe, so a key that gets a new subscriber before the
    // pool thread cleans it up is kept.
    NeedsCleanup = false;
   }

   return res;
  }

  /// <summary>
  /// Splits on backslashes and maps the first segment to a hive; for example "HKLM\Software\App"
  /// gives HKEY_LOCAL_MACHINE and "Software\App". Short names exist only for HKCR, HKCU and HKLM,
  /// and a bare hive name gives an empty path.
  /// </summary>
  private static void ParseFullRegistryPath(string value, out IntPtr root, out string registryPath)
  {
   var items = value.Split('\\');

   switch (items[0])
   {
    case nameof(UnsafeNativeMethods.HKEY_CLASSES_ROOT):
    case "HKCR":
     root = UnsafeNativeMethods.HKEY_CLASSES_ROOT;
     break;
    case nameof(UnsafeNativeMethods.HKEY_CURRENT_USER):
    case "HKCU":
     root = UnsafeNativeMethods.HKEY_CURRENT_USER;
     break;
    case nameof(UnsafeNativeMethods.HKEY_LOCAL_MACHINE):
    case "HKLM":
     root = UnsafeNativeMethods.HKEY_LOCAL_MACHINE;
     break;
    case nameof(UnsafeNativeMethods.HKEY_USERS):
     root = UnsafeNativeMethods.HKEY_USERS;
     break;
    case nameof(UnsafeNativeMethods.HKEY_CURRENT_CONFIG):
     root = UnsafeNativeMethods.HKEY_CURRENT_CONFIG;
     break;
    default:
     root = IntPtr.Zero;
     throw new ArgumentException($"Invalid registry hive: {items[0]}", nameof(value));
   }

   registryPath = string.Join("\\", items, 1, items.Length - 1);
  }

  private void DoUnsubscribe(VolatileSubscription subscription)
  {
   lock (_subscriptionsLock)
    if (_subscriptions.Remove(subscription)
     && _subscriptions.IsEmpty())
    {
     NeedsCleanup = true;
     _registerEvent.Set();
    }
  }

  private void OnChanged(object sender, bool timedOut)
  {
   // Flags the key so the pool thread calls ReRegister on its next pass.
   NeedsReRegister = true;

   // A key already marked for cleanup is not woken again, since the pool thread will remove it.
   if (!NeedsCleanup) _registerEvent.Set();

   VolatileSubscription[] subscriptions;

   // Handlers run on a copy, so a handler that disposes its subscription does not modify the list
   // being enumerated.
   lock (_subscriptionsLock)
    subscriptions = _subscriptions.ToArray();

   foreach (var subscription in subscriptions)
    try
    {
     subscription.Fire();
    }
    catch (Exception ex)
    {
     // Each handler's exception is reported on its own, so the remaining subscribers are still
     // called.
     _notifyOnError(ex);
    }
  }

  private sealed class VolatileSubscription : IDisposable
  {
   private readonly Action _onValueChanged;
   private readonly Action<VolatileSubscription> _unsubscribe;
   private readonly object _sync;
   private volatile bool _disposed;

   public VolatileSubscription(Action onValueChanged, Action<VolatileSubscription> unsubscribe)
   {
    Check.NotNull(onValueChanged, nameof(onValueChanged));
    Check.NotNull(unsubscribe, nameof(unsubscribe));

    _onValueChanged = onValueChanged;
    _unsubscribe = unsubscribe;
    _sync = new object();
   }

   public void Dispose()
   {
    // Double-checked under _sync so _unsubscribe runs at most once, even when Dispose is called
    // concurrently.
    if (!_disposed)
     lock (_sync)
      if (!_disposed)
      {
       _unsubscribe(this);
       _disposed = true;
      }
   }

   public void Fire()
   {
    // Skips subscriptions disposed after OnChanged copied the list.
    if (!_disposed) _onValueChanged();
   }
  }
 }
}
