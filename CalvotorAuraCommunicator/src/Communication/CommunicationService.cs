/*
 * Wraps a native scanner library and a live-update library behind one service. Open loads both
 * libraries and initializes the scanner and its ransomware component, and Close undoes those steps
 * in reverse. Most native calls pass through a chain of helpers. Depending on the variant, these
 * take the shared _mutex, check that the service is not disposed and is open, raise ApiCallStart
 * and ApiCallEnd with a fresh id and sequence number, and log arguments, results and errors. Scan,
 * ransomware, USB-monitoring and protection-list calls use the unlocked variant, so they can run
 * while another thread holds the lock; the scan and ransomware calls also need the scanner
 * initialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Calvotor.Aura.Communicator.Communication.Models;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Sdk;
using Microsoft.Extensions.Logging;
using Void = Foundation.Common.Threading.Void;

namespace Calvotor.Aura.Communicator.Communication
{
    internal class CommunicationService : ICommunicationService, ICommunicationBridge, ICommunicationServiceEvents, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IBkComDllLoader _bkComDllLoader;
        private readonly ILiveUpdateDllLoader _liveUpdateDllLoader;
        private readonly IProductInstance _productInstance;
        /// <summary>
        /// The single lock object behind Open, Close, Dispose, scanner (de)initialization and every
        /// locked API call. Monitor locks are reentrant, so nested helpers that lock it again on
        /// the same thread do not deadlock.
        /// </summary>
        private readonly object _mutex;
        /// <summary>
        /// Handle returned by the scanner library loader; disposing it unloads that library. It is
        /// null whenever the service is closed.
        /// </summary>
        private IDisposable _bkComDll;
        /// <summary>
        /// Handle for the live-update library, loaded after the scanner library and released before
        /// it.
        /// </summary>
        private IDisposable _liveUpdateDll;
        /// <summary>
        /// Volatile because unlocked calls through RunUnsafeApiCall read it without holding _mutex.
        /// </summary>
        private volatile bool _isOpen;
        /// <summary>
        /// Set only after both the main and the ransomware scanner report success, and cleared only
        /// after both deinitialize successfully.
        /// </summary>
        private volatile bool _isScannerInitialized;
        private volatile bool _isDisposed;

        /// <summary>
        /// Source of the sequence number in the API call events. Interlocked.Increment makes the
        /// first call 1, and the value wraps to int.MinValue after int.MaxValue.
        /// </summary>
        private int _apiCounter;
        private EventHandler<ApiCallStartEventArgs> _apiCallStart;
        private EventHandler<ApiCallEndEventArgs> _apiCallEnd;

        private EventHandler _communicationOpened;
        private EventHandler _communicationClosed;

        public CommunicationService(ILogger<CommunicationService> logger,
            IBkComDllLoader bkComDllLoader,
            ILiveUpdateDllLoader liveUpdateDllLoader,
            IProductInstance productInstance)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(bkComDllLoader, nameof(bkComDllLoader));
            Check.NotNull(liveUpdateDllLoader, nameof(liveUpdateDllLoader));
            Check.NotNull(productInstance, nameof(productInstance));

            _logger = logger;
            _bkComDllLoader = bkComDllLoader;
            _liveUpdateDllLoader = liveUpdateDllLoader;
            _productInstance = productInstance;
            // A private lock object, so outside code locking on this instance cannot interfere
            // with the service's own locking.
            _mutex = new object();
        }

        public event EventHandler<ApiCallStartEventArgs> ApiCallStart
        {
            add
            {
                // Lock-free subscription: the current delegate is read, combined with the new
                // handler and swapped in only if the field still holds what was read. Otherwise
                // the loop retries with the value that CompareExchange returned, so a concurrent
                // add or remove is never lost.
                EventHandler<ApiCallStartEventArgs> h2, h1 = _apiCallStart;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _apiCallStart, h2 + value, h2)) != h2);
            }
            remove
            {
                // Same compare-and-swap loop as add, but it removes the handler. Removing a
                // handler that was never added leaves the delegate unchanged.
                EventHandler<ApiCallStartEventArgs> h2, h1 = _apiCallStart;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _apiCallStart, h2 - value, h2)) != h2);
            }
        }

        public event EventHandler<ApiCallEndEventArgs> ApiCallEnd
        {
            add
            {
                EventHandler<ApiCallEndEventArgs> h2, h1 = _apiCallEnd;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _apiCallEnd, h2 + value, h2)) != h2);
            }
            remove
            {
                EventHandler<ApiCallEndEventArgs> h2, h1 = _apiCallEnd;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _apiCallEnd, h2 - value, h2)) != h2);
            }
        }

        public event EventHandler CommunicationOpened
        {
            add
            {
                EventHandler h2, h1 = _communicationOpened;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _communicationOpened, h2 + value, h2)) != h2);
            }
            remove
            {
                EventHandler h2, h1 = _communicationOpened;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _communicationOpened, h2 - value, h2)) != h2);
            }
        }

        public event EventHandler CommunicationClosed
        {
            add
            {
                EventHandler h2, h1 = _communicationClosed;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _communicationClosed, h2 + value, h2)) != h2);
            }
            remove
            {
                EventHandler h2, h1 = _communicationClosed;
                do
                    h2 = h1;
                while ((h1 = Interlocked.CompareExchange(ref _communicationClosed, h2 - value, h2)) != h2);
            }
        }

        public void Open()
        {
            lock (_mutex)
            {
                // Throws for a disposed instance even when it is already open, so reopening after
                // Dispose is rejected.
                ThrowIfDisposed();

                // Opening twice is a no-op, and the libraries stay loaded once.
                if (_isOpen)
                {
                    return;
                }

                _logger.LogTrace("Opening all dlls");

                // _isOpen is set right after the scanner library loads and before the update
                // library loads, so the calls that InitializeScanner(false) makes through
                // RunSafeApiCall see an open bridge. If a later step throws, the outer catch
                // unloads the scanner library and clears _isOpen.
                _bkComDll = _bkComDllLoader.Load();
                _isOpen = true;


                try
                {
                    // The update library loads only after the scanner library has loaded and
                    // _isOpen is set. A failure here reaches the outer catch, which unloads the
                    // scanner library.
                    _liveUpdateDll = _liveUpdateDllLoader.Load();
                    // Subscribers hear about the open before scanner initialization runs. If that
                    // initialization fails, Open still throws afterwards.
                    _communicationOpened.SafeInvoke(this, new EventArgs());

                    try
                    {
                        // Passing false routes the native init calls through RunSafeApiCall, which
                        // takes the lock but skips the disposed and open checks.
                        InitializeScanner(false);
                    }
                    catch
                    {
                        // The inner catch releases only the update library. The outer catch then
                        // clears _isOpen and unloads the scanner library, so a failed Open leaves
                        // both handles null.
                        DisposeLiveUpdate();
                        throw;
                    }
                }
                catch
                {
                    _isOpen = false;
                    DisposeScanner();
                    throw;
                }
            }
        }

        public void Close()
        {
            lock (_mutex)
            {
                ThrowIfDisposed();
                // Closing a closed or never-opened service returns quietly, which lets Dispose
                // call Close unconditionally.
                if (!_isOpen)
                {
                    return;
                }

                _logger.LogTrace("Closing all dlls");

                // Raised while the libraries are still loaded and _isOpen is still true, before
                // anything is torn down.
                _communicationClosed.SafeInvoke(this, new EventArgs());

                try
                {
                    // If the scanner was never initialized, ThrowIfScannerNotInitialized throws
                    // InvalidOperationException, and that case is swallowed here. Native failures
                    // reported as InvalidOperationException are also swallowed. Other exception
                    // types propagate, but only after the finally blocks below have run.
                    DeinitializeScanner(false);
                }
                catch (InvalidOperationException)
                {
                    // ignore scanner deinitialization errors
                }
                finally
                {
                    // The nested finally blocks guarantee that the update library is released,
                    // then the scanner library, then _isOpen is cleared, even if an earlier step
                    // throws.
                    try
                    {
                        DisposeLiveUpdate();
                    }
                    finally
                    {
                        try
                        {
                            DisposeScanner();
                        }
                        finally
                        {
                            _isOpen = false;
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (_mutex)
            {
                // A second Dispose returns without calling Close.
                if (_isDisposed)
                {
                    return;
                }

                // If Close throws, _isDisposed stays false, so a later Dispose tries to close
                // again.
                Close();
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Public entry for re-initializing after DeinitializeScanner. It goes through RunApiCall,
        /// so the service must be open, and it throws if the scanner is already initialized.
        /// </summary>
        public void InitializeScanner()
        {
            InitializeScanner(true);
        }
        
        /// <summary>
        /// Public counterpart that runs the checked, locked path. It throws if the scanner is not
        /// initialized or if the native library reports a failure.
        /// </summary>
        public void DeinitializeScanner()
        {
            DeinitializeScanner(true);
        }

        public ScanFileResult ScanFile(ScanInfo scanInfo, NativeMethods.ScanFileStatusDelegate scanStatusCallback, Ref<ScanState> scanState)
        {
            // Checked without the lock; the native call itself runs unlocked through
            // RunUnsafeApiCall so a long scan does not block other callers.
            ThrowIfScannerNotInitialized();

            // The call is tagged ApiCallGroup.ScanFile only on test builds; otherwise it reports
            // None. The logged parameters are evaluated before the call, so they show
            // scanState.Value as it was before the native code updated it through the Ref holder.
            return RunUnsafeApiCall(
                () => NativeMethods.ScanFile(scanInfo, scanStatusCallback, ref scanState.Value),
                nameof(NativeMethods.ScanFile), _productInstance.IsTestBuild ? ApiCallGroup.ScanFile : ApiCallGroup.None, scanInfo, scanStatusCallback, scanState.Value);
        }

        public int StartLiveUpdate(NativeMethods.LiveUpdateStatusDelegate updateStatus, LiveUpdateOption updateOption)
        {
            // Runs under _mutex, so every other locked call waits until the native StartLiveUpdate
            // returns.
            return RunApiCall(() => NativeMethods.StartLiveUpdate(updateStatus, updateOption), nameof(NativeMethods.StartLiveUpdate), ApiCallGroup.None, updateStatus, updateOption);
        }

        public UpdateMergeStatus StartMergeProcess()
        {
            return RunApiCall(NativeMethods.StartMergeProcess, nameof(NativeMethods.StartMergeProcess), ApiCallGroup.None, new object[0]);
        }

        public bool StopLiveUpdate()
        {
            return RunApiCall(NativeMethods.StopLiveUpdate, nameof(NativeMethods.StopLiveUpdate), ApiCallGroup.None, new object[0]);
        }

        public void GetLastLiveUpdateDate(ref LiveUpdateInfo liveUpdateData)
        {
            // A lambda cannot capture a ref parameter, so the value is copied to a local, passed
            // by ref inside the lambda and copied back. Because the copy-back is in finally, the
            // caller also sees whatever the native code wrote when the call throws.
            var updateData = liveUpdateData;
            try
            {
                RunApiCall(() => NativeMethods.GetLastLiveUpdateDate(ref updateData), nameof(NativeMethods.GetLastLiveUpdateDate), ApiCallGroup.None, liveUpdateData);
            }
            finally
            {
                liveUpdateData = updateData;
            }
        }

        public bool Login()
        {
            return RunApiCall(NativeMethods.Login, nameof(NativeMethods.Login), ApiCallGroup.None, new object[0]);
        }

        public bool Logout()
        {
            return RunApiCall(NativeMethods.LogOut, nameof(NativeMethods.LogOut), ApiCallGroup.None, new object[0]);
        }

        public bool IsLoggedIn()
        {
            var prodState = new ProductState();
            // The outer lock keeps the native query and the read of prodState together; RunApiCall
            // locks the same mutex again, which is allowed on the same thread.
            lock (_mutex)
            {
                bool res = RunApiCall(() => NativeMethods.GetProductRegStatus(ref prodState), nameof(NativeMethods.GetProductRegStatus), ApiCallGroup.None, new object[0]);
                _logger.LogTrace("Login state = {0}", prodState);

                // Both conditions must hold. For example, a successful call with IsLoggedIn equal
                // to 0 returns false, and a failed call returns false whatever the flag says.
                return res && prodState.IsLoggedIn == 1;
            }
        }

        public bool IsWscRegistered()
        {
            var prodState = new ProductState();
            lock (_mutex)
            {
                bool res = RunApiCall(() => NativeMethods.GetProductRegStatus(ref prodState), nameof(NativeMethods.GetProductRegStatus), ApiCallGroup.None, new object[0]);
                _logger.LogTrace("Registered state = {0}", prodState);

                // Same rule as IsLoggedIn, applied to the IsWscRegistered flag: true only when the
                // call succeeds and the flag is exactly 1.
                return res && prodState.IsWscRegistered == 1;
            }
        }

        public bool EnableDebugLogging()
        {
            return RunApiCall(NativeMethods.EnableDebugLogging, nameof(NativeMethods.EnableDebugLogging), ApiCallGroup.None, new object[0]);
        }

        public bool DisableDebugLogging()
        {
            return RunApiCall(NativeMethods.DisableDebugLogging, nameof(NativeMethods.DisableDebugLogging), ApiCallGroup.None, new object[0]);
        }

        public bool IsDebugLoggingEnabled()
        {
            return RunApiCall(NativeMethods.IsDebugLoggingEnabled, nameof(NativeMethods.IsDebugLoggingEnabled), ApiCallGroup.None, new object[0]);
        }

        public RansomwareDetectionType CheckForRansomware(string processPath, string filePath, out ScanFileStatus scanStatusData)
        {
            ThrowIfScannerNotInitialized();

            var status = new ScanFileStatus();
            // The out value cannot be assigned inside the lambda either, so it lands in the local
            // status and is copied to scanStatusData only after the call returns normally.
            var result = RunUnsafeApiCall(() => NativeMethods.CheckForRansomware(processPath, filePath, out status), nameof(NativeMethods.CheckForRansomware), ApiCallGroup.None, processPath, filePath);
            scanStatusData = status;
            return result;
        }

        /// <summary>
        /// Adapts an Action to Func&lt;Void&gt; so void native calls can reuse the generic wrapper
        /// chain and return a dummy default value.
        /// </summary>
        private static Func<Void> ToVoidFunc(Action action)
        {
            return () =>
            {
                action();
                return default(Void);
            };
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        private void ThrowIfNotOpened()
        {
            if (!_isOpen)
            {
                throw new InvalidOperationException("Not opened");
            }
        }

        private void ThrowIfScannerInitialized()
        {
            if (_isScannerInitialized)
            {
                throw new InvalidOperationException("Scanner already initialized");
            }
        }

        private void ThrowIfScannerNotInitialized()
        {
            if (!_isScannerInitialized)
            {
                throw new InvalidOperationException("Scanner not initialized");
            }
        }

        /// <summary>
        /// Innermost lock layer: everything inside action runs while holding _mutex.
        /// </summary>
        private T RunSafe<T>(Func<T> action)
        {
            lock (_mutex)
            {
                return action();
            }
        }

        /// <summary>
        /// Rejects calls on a disposed or closed service with ObjectDisposedException or
        /// InvalidOperationException before the action runs.
        /// </summary>
        private T OpenSafeCall<T>(Func<T> action)
        {
            ThrowIfDisposed();
            ThrowIfNotOpened();

            return action();
        }

        /// <summary>
        /// Event layer. Each call gets a new Guid and the next sequence number, and ApiCallEnd
        /// always follows ApiCallStart with the same id and sequence, whether the action returns or
        /// throws.
        /// </summary>
        private T RunApiCall<T>(Func<T> action, string methodName, ApiCallGroup group)
        {
            var id = Guid.NewGuid();
            var seq = Interlocked.Increment(ref _apiCounter);
            _apiCallStart.SafeInvoke(this, new ApiCallStartEventArgs(id, seq, methodName, group));

            try
            {
                return action();
            }
            finally
            {
                _apiCallEnd.SafeInvoke(this, new ApiCallEndEventArgs(id, seq, methodName));
            }
        }

        private T RunLoggableApiCall<T>(Func<T> action, string methodName, params object[] parameters)
        {
            if (_logger.IsEnabled(LogLevel.Trace))
            {
                // The null-conditional comparison is false for both null and empty arrays, so
                // either case logs the method name alone.
                if (parameters?.Length > 0)
                {
                    // Parameters are joined with their ToString output. For example, arguments "a"
                    // and 3 for SetProtectPaths log as "---> SetProtectPaths( a, 3 )".
                    _logger.LogTrace("---> {0}( {1} )", methodName, string.Join(", ", parameters));
                }
                else
                {
                    _logger.LogTrace("---> {0}", methodName);
                }
            }

            try
            {
                T result = action();

                if (_logger.IsEnabled(LogLevel.Trace))
                {
                    _logger.LogTrace("{0} ---> {1}", methodName, result);
                }

                return result;
            }
            catch (Exception ex)
            {
                // Every failure is logged at error level with the method name, then rethrown
                // unchanged so callers and outer layers still see it.
                _logger.LogError(ex, "{0}", methodName);
                throw;
            }
        }

        /// <summary>
        /// Lock, events and logging, without the disposed and open checks. Only the internal
        /// scanner init and deinit paths use it, with safe set to false during Open and Close.
        /// </summary>
        private T RunSafeApiCall<T>(Func<T> action, string methodName, ApiCallGroup group, params object[] parameters)
        {
            return RunSafe(() => RunApiCall<T>(() => RunLoggableApiCall(action, methodName, parameters), methodName, group));
        }

        /// <summary>
        /// Full chain, from outside in: lock, disposed and open checks, start and end events,
        /// logging, then the native call.
        /// </summary>
        private T RunApiCall<T>(Func<T> action, string methodName, ApiCallGroup group, params object[] parameters)
        {
            return RunSafe(() => OpenSafeCall(() => RunApiCall(() => RunLoggableApiCall(action, methodName, parameters), methodName, group)));
        }

        /// <summary>
        /// Void variant of the full chain, using ToVoidFunc so the same generic layers apply.
        /// </summary>
        private void RunApiCall(Action action, string methodName, ApiCallGroup group, params object[] parameters)
        {
            RunSafe(() => OpenSafeCall(() => RunApiCall(() => RunLoggableApiCall(ToVoidFunc(action), methodName, parameters), methodName, group)));
        }

        /// <summary>
        /// Same checks, events and logging as RunApiCall, but without _mutex. These calls can
        /// overlap with each other and with locked calls, and they rely on the volatile flags for
        /// their checks.
        /// </summary>
        private T RunUnsafeApiCall<T>(Func<T> action, string methodName, ApiCallGroup group, params object[] parameters)
        {
            return OpenSafeCall(() => RunApiCall<T>(() => RunLoggableApiCall(action, methodName, parameters), methodName, group));
        }

        private void DisposeLiveUpdate()
        {
            if (_liveUpdateDll != null)
            {
                _logger.LogTrace("Closing liveupdate dll");
                _liveUpdateDll.Dispose();
                // Clearing the field makes a second release a no-op, so the failure paths in Open
                // and the finally blocks in Close can both call it.
                _liveUpdateDll = null;
            }
        }

        private void DisposeScanner()
        {
            if (_bkComDll != null)
            {
                _logger.LogTrace("Closing freedelete dll");
                _bkComDll.Dispose();
                // Nulled after disposal so repeated calls from Open's catch or from Close are
                // harmless.
                _bkComDll = null;
            }
        }

        private void InitializeScanner(bool safe)
        {
            lock (_mutex)
            {
                // Run inside the lock so two threads cannot both pass this check and initialize
                // twice.
                ThrowIfScannerInitialized();
                // The safe flag only picks which wrapper runs the call. The public path checks
                // disposed and open state, while the Open path skips those checks.
                var res = safe
                    ? RunApiCall(NativeMethods.InitializeScanner, nameof(NativeMethods.InitializeScanner), ApiCallGroup.None, new object[0])
                    : RunSafeApiCall(NativeMethods.InitializeScanner, nameof(NativeMethods.InitializeScanner), ApiCallGroup.None);
                // Any status other than INITIALIZE_SUCCESS aborts before the ransomware scanner is
                // touched, and _isScannerInitialized stays false.
                if (res != ScanInitializeStatus.INITIALIZE_SUCCESS)
                {
                    _logger.LogError("Failed to initialize scanner: {0}", res);
                    throw new InvalidOperationException("Could not initialize scanner");
                }

                var status = safe
                    ? RunApiCall(NativeMethods.InitializeRansomScanner, nameof(NativeMethods.InitializeRansomScanner), ApiCallGroup.None, new object[0])
                    : RunSafeApiCall(NativeMethods.InitializeRansomScanner, nameof(NativeMethods.InitializeRansomScanner), ApiCallGroup.None);
                if (!status)
                {
                    _logger.LogError("Failed to initialize ransom scanner");
                    throw new InvalidOperationException("Could not initialize ransom scanner");
                }

                // Reached only when both the main and the ransomware initialization succeed.
                _isScannerInitialized = true;
            }
        }

        private void DeinitializeScanner(bool safe)
        {
            lock (_mutex)
            {
                ThrowIfScannerNotInitialized();

                // Teardown runs in the reverse order of initialization: the ransomware scanner
                // first, then the main scanner.
                var status = safe
                    ? RunApiCall(NativeMethods.DeInitializeRansomScanner, nameof(NativeMethods.DeInitializeRansomScanner), ApiCallGroup.None, new object[0])
                    : RunSafeApiCall(NativeMethods.DeInitializeRansomScanner, nameof(NativeMethods.DeInitializeRansomScanner), ApiCallGroup.None);
                if (!status)
                {
                    _logger.LogError("Failed to close ransom scanner");
                    throw new InvalidOperationException("Could not close ransom scanner");
                }

                var res = safe
                    ? RunApiCall(NativeMethods.DeinitializeScanner, nameof(NativeMethods.DeinitializeScanner), ApiCallGroup.None, new object[0])
                    : RunSafeApiCall(NativeMethods.DeinitializeScanner, nameof(NativeMethods.DeinitializeScanner), ApiCallGroup.None);

                // Only ALLOW_UNLOAD_SUCCESS counts as success. The failing code is logged and
                // included in the exception message, and the flag stays true.
                if (res != ScanDeInitializeStatus.ALLOW_UNLOAD_SUCCESS)
                {
                    _logger.LogError("Failed to close scanner: {0}", res);
                    throw new InvalidOperationException(string.Format("Could not close scanner. Error code {0}", res));
                }

                _isScannerInitialized = false;
            }
        }

        public void SetUSBSetting(ref USBManagerData usbManagerSetting)
        {
            var setting = usbManagerSetting;
            try
            {
                // Same copy-in, copy-back pattern as GetLastLiveUpdateDate, needed because the
                // lambda cannot capture the ref parameter.
                RunApiCall(() => NativeMethods.SetUSBSettings(ref setting), nameof(NativeMethods.SetUSBSettings), ApiCallGroup.None, usbManagerSetting);
            }
            finally
            {
                usbManagerSetting = setting;
            }
        }

        public void GetUSBSetting(ref USBManagerData usbManagerSetting)
        {
            // The copy-back in finally returns whatever the native getter filled in, even if
            // logging or the end event throws afterwards.
            var setting = usbManagerSetting;
            try
            {
                RunApiCall(() => NativeMethods.GetUSBSettings(ref setting), nameof(NativeMethods.GetUSBSettings), ApiCallGroup.None, usbManagerSetting);
            }
            finally
            {
                usbManagerSetting = setting;
            }
        }

        public ReadOnlyCollection<USBDeviceData> GetAttachedUSB()
        {
            try
            {
                // The count comes from a direct native call outside the wrapper chain, so only the
                // list call below is locked, checked, logged and reported through the events.
                int count = NativeMethods.GetAttachedUSBCount();
                // The array is sized to that count and filled in place by the native call. A count
                // of 0 yields an empty collection, and a negative count makes the array allocation
                // throw, which the catch below wraps.
                var attachedUSBList = new USBDeviceData[count];
                RunApiCall(() => NativeMethods.GetUSBAttachedList(attachedUSBList, attachedUSBList.Length), nameof(NativeMethods.GetUSBAttachedList), ApiCallGroup.None, attachedUSBList);
                _logger.LogTrace("Attached USB count:" + count.ToString());

                foreach (USBDeviceData usbData in attachedUSBList)
                {
                    _logger.LogTrace("USB enumarated :" + usbData.USBDrive + "  Serial Number " + usbData.USBSerialNumber);
                }

                return new ReadOnlyCollection<USBDeviceData>(new List<USBDeviceData>(attachedUSBList));
            }
            catch (Exception ex)
            {
                // Any failure, including the not-opened and disposed checks, becomes an
                // InvalidOperationException whose message carries the original exception's text;
                // the original is not set as InnerException.
                throw new InvalidOperationException("Exception In GetAttachedUSB() : " + ex);
            }
        }

        public void SetUSBWhitelist(ref USBDeviceData attachedUSB, string usbName)
        {
            // The device record is copied for the lambda and written back, so the caller sees any
            // changes the native call makes to it.
            var device = attachedUSB;
            try
            {
                RunApiCall(() => NativeMethods.WhiteListUSB(ref device, usbName), nameof(NativeMethods.WhiteListUSB), ApiCallGroup.None, attachedUSB);
            }
            finally
            {
                attachedUSB = device;
            }
        }

        public ReadOnlyCollection<USBDeviceData> GetWhitelistedUSB()
        {
            try
            {
                // As in GetAttachedUSB, the count is read directly and the list call is wrapped.
                // The result holds exactly as many entries as the count reported.
                int iCount = NativeMethods.GetUSBWhiteListDataCnt();
                var attachedUSBList = new USBDeviceData[iCount];
                RunApiCall(() => NativeMethods.GetUSBWhiteListData(attachedUSBList, attachedUSBList.Length), nameof(NativeMethods.GetUSBWhiteListData), ApiCallGroup.None, attachedUSBList);

                return new ReadOnlyCollection<USBDeviceData>(new List<USBDeviceData>(attachedUSBList));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Exception In GetWhitelistedUSB() : " + ex);
            }
        }

        public int GetUnfilteredAttachedUsbsCount()
        {
            try
            {
                // Uses only the .NET drive list, with no native call, open check or lock, so it
                // works even when the service is closed. For example, two removable drives of
                // which one has no media give a count of 1.
                return DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Removable && x.IsReady).Count();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Exception In GetUnfilteredAttachedUsbsCount() : " + ex);
            }
        }

        public void DeleteUSBWhitelist(ref USBDeviceData[] deleteUSB, int count)
        {
            var devices = deleteUSB;
            try
            {
                // The count is passed separately from the array, so callers must keep it no larger
                // than the array length.
                RunApiCall(() => NativeMethods.DeleteUSBWhiteListData(devices, count), nameof(NativeMethods.DeleteUSBWhiteListData), ApiCallGroup.None, deleteUSB);
            }
            finally
            {
                deleteUSB = devices;
            }
        }

        public USBMonitorStatus StartUSBMonitoring(NativeMethods.USBScanCallbackDelegate usbScanCallback)
        {
            // Unlocked, so starting USB monitoring does not wait behind a locked call; the service
            // must still be open.
            return RunUnsafeApiCall(() => NativeMethods.StartUSBMonitoring(usbScanCallback), nameof(NativeMethods.StartUSBMonitoring), ApiCallGroup.None, usbScanCallback);
        }

        public USBMonitorStatus StopUSBMonitoring()
        {
            return RunUnsafeApiCall(NativeMethods.StopUSBMonitoring, nameof(NativeMethods.StopUSBMonitoring), ApiCallGroup.None);
        }

        public bool SetProtectPaths(ConfigEntries[] paths, int protectedPathLength)
        {
            // The protection and trust list setters all use the unlocked path and pass each array
            // together with a separate length chosen by the caller.
            return RunUnsafeApiCall(() => NativeMethods.SetProtectPaths(paths, protectedPathLength), nameof(NativeMethods.SetProtectPaths), ApiCallGroup.None, paths, protectedPathLength);
        }

        public bool SetProtectProcessIDs(uint[] arrPID, int count)
        {
            return RunUnsafeApiCall(() => NativeMethods.SetProtectProcessIDs(arrPID, count), nameof(NativeMethods.SetProtectProcessIDs), ApiCallGroup.None, arrPID, count);
        }

        public bool SetTrustedDirPaths(ConfigEntries[] paths, int ignorePathLength)
        {
            return RunUnsafeApiCall(() => NativeMethods.SetTrustedDirPaths(paths, ignorePathLength), nameof(NativeMethods.SetTrustedDirPaths), ApiCallGroup.None, paths, ignorePathLength);
        }

        public bool EnableSelfProtection()
        {
            // Self-protection toggles run locked, unlike the path and process list setters around
            // them.
            return RunApiCall(() => NativeMethods.EnableSelfProtection(), nameof(NativeMethods.EnableSelfProtection), ApiCallGroup.None, new object[0]);
        }

        public bool DisableSelfProtection()
        {
            return RunApiCall(() => NativeMethods.DisableSelfProtection(), nameof(NativeMethods.DisableSelfProtection), ApiCallGroup.None, new object[0]);
        }

        public bool SetProtectProcessPaths(ConfigEntries[] exePaths, int pathsCount)
        {
            return RunUnsafeApiCall(() => NativeMethods.SetProtectProcessPaths(exePaths, pathsCount), nameof(NativeMethods.SetProtectProcessPaths), ApiCallGroup.None, exePaths, pathsCount);
        }

        public bool SetProtectRegistries(ConfigEntries[] paths, int pathsCount)
        {
            return RunUnsafeApiCall(() => NativeMethods.SetProtectRegistries(paths, pathsCount), nameof(NativeMethods.SetProtectRegistries), ApiCallGroup.None, paths, pathsCount);
        }

        public bool SetTrustedProcessPaths(ConfigEntries[] exePaths, int pathsCount)
        {
            return RunUnsafeApiCall(() => NativeMethods.SetTrustedProcessPaths(exePaths, pathsCount), nameof(NativeMethods.SetTrustedProcessPaths), ApiCallGroup.None, exePaths, pathsCount);
        }

        public bool ClearProtectedList()
        {
            // The Clear calls take no arguments and run through the locked, checked path, each
            // returning the native success flag.
            return RunApiCall(() => NativeMethods.ClearProtectedList(), nameof(NativeMethods.ClearProtectedList), ApiCallGroup.None, new object[0]);
        }

        public bool ClearProtectedRegistryList()
        {
            return RunApiCall(() => NativeMethods.ClearProtectedRegistryList(), nameof(NativeMethods.ClearProtectedRegistryList), ApiCallGroup.None, new object[0]);
        }

        public bool ClearProtectedProcessList()
        {
            return RunApiCall(() => NativeMethods.ClearProtectedProcessList(), nameof(NativeMethods.ClearProtectedProcessList), ApiCallGroup.None, new object[0]);
        }

        public bool ClearTrustedProcessPaths()
        {
            return RunApiCall(() => NativeMethods.ClearTrustedProcessPaths(), nameof(NativeMethods.ClearTrustedProcessPaths), ApiCallGroup.None, new object[0]);
        }
    }
}
