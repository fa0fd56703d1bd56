/*
 * Presents one Windows registry key as a data container. Values are read and written through an
 * IRegistryKey and converted by RegistryCodec. Subkeys are opened as child containers through a
 * pool, and ValueChanged is backed by a watch on the key. The container owns the key it is given
 * and disposes it together with the child pool, the watch registration and an in-memory container
 * that supplies children the registry refuses to open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using Microsoft.Win32;

using Foundation.Annotations;
using NLog;

using Foundation.Common.Diagnostics;
using Foundation.Common.Serialization;

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'RegistryDataContainer.RegistryDataContainer(IRegistryWatchPool, IRegistryKey, bool)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
#nullable enable
namespace Foundation.Common.Data.Persistence.Registry
{
    [DebuggerDisplay("Key = {_registryKey}")]
    internal sealed partial class RegistryDataContainer : IRegistryDataContainer
    {
        private static readonly ILogger s_log = LogManager.GetCurrentClassLogger();

        private const string DataContainerScheme = "registry";

        private readonly IRegistryWatchPool _registryWatchPool;
        private readonly RefCountEventSubscriber _eventSubscriber;

        private readonly IRegistryKey _registryKey;
        /// <summary>
        /// Captured once from the key, so ToString and log messages never call the key again.
        /// </summary>
        private readonly string _name;

        private readonly ChildRegistryDataContainerPool _childPool;
        /// <summary>
        /// Supplies children when the registry cannot open them. Anything written to those children
        /// stays in memory and never reaches the registry.
        /// </summary>
        private readonly MemoryDataContainer _fallbackMemoryContainer;

        /// <summary>
        /// Holds the change watch on _registryKey. It stays null when no watch is active, including
        /// after a failed subscription.
        /// </summary>
        private IDisposable? _registryWatchRegistration;

        private readonly bool _isReadOnly;
        private bool _useOptimalFormat;

        public RegistryDataContainer(IRegistryWatchPool registryWatchPool, IRegistryKey registryKey, bool isReadOnly)
        {
            Check.NotNull(registryWatchPool, nameof(registryWatchPool));
            Check.NotNull(registryKey, nameof(registryKey));

            _registryWatchPool = registryWatchPool;
            _registryKey = registryKey;
            _name = registryKey.Name;
            // The subscriber is given the two callbacks below, which start and stop the registry
            // watch. Event handlers are kept by it, not by this class.
            _eventSubscriber = new RefCountEventSubscriber(RegisterEventSubscriber, UnregisterEventSubscriber);

            _childPool = new ChildRegistryDataContainerPool(_registryKey, _registryWatchPool);
            _fallbackMemoryContainer = new MemoryDataContainer();
            _isReadOnly = isReadOnly;
        }

        public event EventHandler? ValueChanged
        {
            add => _eventSubscriber.Event += value;
            remove => _eventSubscriber.Event -= value;
        }

        public bool IsReadOnly => _isReadOnly;

        public bool UseOptimalFormat
        {
            get => _useOptimalFormat;
            set => _useOptimalFormat = value;
        }

        /// <summary>
        /// For a key named HKEY_CURRENT_USER\Software\App this yields
        /// "[registry]HKEY_CURRENT_USER\Software\App".
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "[{0}]{1}", DataContainerScheme, _name);

        public void Delete(string container)
        {
            Check.NotEmpty(container, nameof(container));

            if (NLogExtensions.IsTraceEnabled(s_log))
                s_log.Trace(CultureInfo.InvariantCulture, "{0}: Deleting Data-Container '{1}' from '{2}'...", _name, container, _registryKey);

            // Removes the subkey and everything below it. A missing subkey is not an error, so
            // deleting twice is harmless.
            _registryKey.DeleteSubKeyTree(container, throwOnMissingSubKey: false);
        }

        public bool TryRead(string key, Type targetType, [MaybeNullWhen(false)] out object value)
        {
            Check.NotNull(key, nameof(key));
            Check.NotNull(targetType, nameof(targetType));

            value = null;

            // Read failures of these four kinds are logged and treated like a missing value, so
            // TryRead returns false; any other exception propagates.
            try
            {
                value = _registryKey.GetValue(key, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ObjectDisposedException || e is SecurityException)
            {
                s_log.Error(e, CultureInfo.InvariantCulture, "RegistryKey '{0}' could not read value '{1}'.", _name, key);
            }

            if (value == null)
                return false;

            // The decoder replaces value in place with its targetType form, and its result decides
            // whether the read succeeds.
            return RegistryCodec.TryDecode(ref value, targetType);
        }

        public IEnumerable<string> EnumerateContainers() => _registryKey.GetSubKeyNames();

        public IEnumerable<string> EnumerateValues() => _registryKey.GetValueNames();

        public IDataContainer Open(string container)
        {
            Check.NotEmpty(container, nameof(container));

            try
            {
                // Only IOException falls back to an in-memory container: the caller still gets a
                // usable container, but its contents are not persisted.
                return _childPool.GetOrCreateChild(container);
            }
            catch (IOException e)
            {
                s_log.Error(e, "Could not open registry container '{0}'.", container);

                return _fallbackMemoryContainer.Open(container);
            }
        }

        public IDataContainer OpenReadOnly(string container)
        {
            Check.NotEmpty(container, nameof(container));

            try
            {
                // This path falls back on InvalidOperationException instead; other exceptions
                // reach the caller.
                return _childPool.GetOrCreateReadOnlyChild(container);
            }
            catch (InvalidOperationException e)
            {
                s_log.Error(e, "Could not open registry container as read-only '{0}'.", container);

                return _fallbackMemoryContainer.Open(container);
            }
        }

        public void Write(string key, object? value)
        {
            // A null value removes the entry. A missing entry surfaces as ArgumentException and is
            // ignored, so removing an absent value does nothing; other deletion errors propagate.
            if (value == null)
            {
                try
                {
                    _registryKey.DeleteValue(key, throwOnMissingValue: true);
                }
                catch (ArgumentException)
                {
                    // Ignore attempts to remove non-existent key.
                }

                return;
            }

            // Converts value in place to a storable form and returns the value kind to store it
            // as, with UseOptimalFormat passed into that choice.
            var optimalFormat = RegistryCodec.ToRegistryValue(ref value, UseOptimalFormat);

            try
            {
                _registryKey.SetValue(key, value, optimalFormat);
            }
            catch (Exception e)
            {
                var message = string.Format(CultureInfo.InvariantCulture, "RegistryKey '{0}' could not write value '{1}'.", _name, key);
                s_log.Error(e, message);

                // Every write failure is logged and rethrown as DataAccessException, with the
                // original as its inner exception.
                throw new DataAccessException(message, e);
            }
        }

        /// <summary>
        /// Children go first. The watch registration, made on _registryKey, is released before that
        /// key is disposed.
        /// </summary>
        public void Dispose()
        {
            _childPool.Dispose();

            _registryWatchRegistration?.Dispose();

            _registryKey.Dispose();

            _fallbackMemoryContainer.Dispose();
        }

        private void RegisterEventSubscriber(RefCountEventSubscriber subscriber)
        {
            try
            {
                // Each change the pool reports raises ValueChanged with this container as sender.
                _registryWatchRegistration = _registryWatchPool.SubscribeToChanges(_registryKey, () => subscriber.RaiseEvent(this, EventArgs.Empty));
            }
            catch (DataAccessException e)
            {
                // A failed subscription is logged and reported but not thrown; the registration
                // stays null, so attached handlers are never raised.
                s_log.Error(e, "Failed to subscribe to changes to registry key " + _name);
                ExceptionPolicy.ReportException(e);
            }
        }

        private void UnregisterEventSubscriber(RefCountEventSubscriber e)
        {
            _registryWatchRegistration?.Dispose();
            // Clearing the field keeps Dispose from releasing the same registration again.
            _registryWatchRegistration = null;
        }
    }
}
#nullable restore
#pragma warning restore CA1416
