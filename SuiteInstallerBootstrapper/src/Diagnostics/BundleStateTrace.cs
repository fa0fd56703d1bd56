/*
 * Traces every public event of the WiX bootstrapper application. Initialize subscribes one
 * reflection-built handler to each event, and Dispose removes them all. Each time an event fires,
 * the handler logs the event-args type name and its public property values. It follows them with a
 * JSON dump of every registry value under each HKLM Uninstall subkey whose BundleUpgradeCode
 * matches Defs.UpgradeCode. The subscription list is shared state guarded by a lock, so Initialize
 * and Dispose don't interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common.Logging;
using JetBrains.Annotations;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using Newtonsoft.Json;
using Suite.Identity;
using BootstrapperApplication = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;


namespace Suite.Installer.Bootstrapper.Diagnostics
{
    [UsedImplicitly]
    internal class BundleStateTrace : IContainerScopeService, IDisposable
    {
        private readonly object _lock = new object();
        private readonly BootstrapperApplication _bootstrapper;
        private readonly ILogger _logger;
        /// <summary>
        /// Keeps each event together with the exact delegate added, because RemoveEventHandler
        /// needs that same delegate instance to unsubscribe.
        /// </summary>
        private readonly List<(EventInfo eventInfo, Delegate eventHandler)> _subscriptions = new List<(EventInfo, Delegate)>();

        public BundleStateTrace(BootstrapperApplication bootstrapper, ILogger logger)
        {
            Check.NotNull(bootstrapper, nameof(bootstrapper));
            Check.NotNull(logger, nameof(logger));

            _bootstrapper = bootstrapper;
            _logger = logger.WithContext<BundleStateTrace>();
        }

        /// <summary>
        /// Calling this twice subscribes every event twice, since _subscriptions is not checked
        /// first.
        /// </summary>
        public void Initialize()
        {
            lock (_lock)
            {
                var methodInfo = GetHandlerMethodInfo();
                var events = _bootstrapper.GetType().GetEvents(BindingFlags.Instance | BindingFlags.Public);

                foreach (var eventInfo in events)
                {
                    // Binds TraceEventArgs to this instance for each event's own handler type.
                    // CreateDelegate throws if an event's delegate can't take (object, EventArgs),
                    // and the loop then stops with the earlier events already subscribed.
                    var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, methodInfo);
                    eventInfo.AddEventHandler(_bootstrapper, handler);
                    _subscriptions.Add((eventInfo, handler));
                }
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                foreach (var subscription in _subscriptions)
                    subscription.eventInfo.RemoveEventHandler(_bootstrapper, subscription.eventHandler);

                // Clearing lets a later Initialize start from an empty list.
                _subscriptions.Clear();
            }
        }

        /// <summary>
        /// Opens the matching keys and reads each into a name-to-value map, keyed by the key's full
        /// name. Each key is disposed after it is read. One match yields { "&lt;full key name&gt;":
        /// { "&lt;value name&gt;": value, ... } }, and no match yields an empty object.
        /// </summary>
        private static string GetBundleRegistryKeyValuesJson(Guid upgradeCode)
        {
            var bundleRegistryKeys = GetBundlesRegistryKeys(upgradeCode);
            var result = new Dictionary<string, object>();

            foreach (var registryKey in bundleRegistryKeys)
            {
                var values = GetRegistryKeyValues(registryKey);
                result.Add(registryKey.Name, values);
                registryKey.Dispose();
            }

            return JsonConvert.SerializeObject(result, Formatting.Indented);
        }

        /// <summary>
        /// Values keep their registry types, so Json.NET serializes strings, numbers and string
        /// arrays in their natural JSON forms.
        /// </summary>
        private static Dictionary<string, object> GetRegistryKeyValues(RegistryKey registryKey)
        {
            var values = new Dictionary<string, object>();

            foreach (var valueName in registryKey.GetValueNames())
            {
                var value = registryKey.GetValue(valueName);
                values.Add(valueName, value);
            }

            return values;
        }

        /// <summary>
        /// Returns open keys that the caller must dispose; keys that don't match are disposed here.
        /// RegistryView.Default follows the process bitness, so a 32-bit process reads the 32-bit
        /// view of Uninstall.
        /// </summary>
        private static List<RegistryKey> GetBundlesRegistryKeys(Guid upgradeCode)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)
                   ?? throw new FileNotFoundException("Base key not found"))
            using (var uninstallKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall")
                   ?? throw new FileNotFoundException(@"Key 'SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall' not found"))
            {
                var result = new List<RegistryKey>();
                var bundleKeyNames = uninstallKey.GetSubKeyNames();

                foreach (var bundleKeyName in bundleKeyNames)
                {
                    var bundleKey = uninstallKey.OpenSubKey(bundleKeyName);

                    if (bundleKey != null)
                    {
                        var bundleUpgradeCodeValue = bundleKey.GetValue("BundleUpgradeCode");

                        var bundleUpgradeCodeStrings = new List<string>();

                        // BundleUpgradeCode may be a single string or a multi-string, and both
                        // forms are collected. Any other type leaves the list empty, so the key is
                        // skipped.
                        if (bundleUpgradeCodeValue is string upgradeCodeString)
                            bundleUpgradeCodeStrings.Add(upgradeCodeString);

                        if (bundleUpgradeCodeValue is string[] upgradeCodeStrings)
                            bundleUpgradeCodeStrings.AddRange(upgradeCodeStrings);

                        bool added = false;

                        // Entries that don't parse are ignored. The first GUID equal to
                        // upgradeCode adds the key once and stops the scan.
                        foreach (var bundleUpgradeCodeString in bundleUpgradeCodeStrings)
                        if (Guid.TryParse(bundleUpgradeCodeString, out var bundleUpgradeCode))
                        if (upgradeCode == bundleUpgradeCode)
                        {
                            result.Add(bundleKey);
                            added = true;
                            break;
                        }

                        if (!added)
                            bundleKey.Dispose();
                    }
                }

                return result;
            }
        }

        private MethodInfo GetHandlerMethodInfo()
        {
            // Throws MissingMethodException if no non-public instance method named TraceEventArgs
            // exists.
            return GetType().GetMethod(nameof(TraceEventArgs), BindingFlags.NonPublic | BindingFlags.Instance)
                   ?? throw new MissingMethodException(nameof(BundleStateTrace), nameof(TraceEventArgs));
        }

        /// <summary>
        /// Runs on whatever thread raises the bootstrapper event, and it rescans the registry on
        /// every event.
        /// </summary>
        private void TraceEventArgs(object sender, EventArgs e)
        {
            string bundleRegistryKeyValues;

            try
            {
                bundleRegistryKeyValues = GetBundleRegistryKeyValuesJson(Defs.UpgradeCode);
            }
            catch (Exception exception)
            {
                // Registry failures become part of the log text, so the event is still traced.
                bundleRegistryKeyValues = $"Failed to get bundles trace data: {exception}";
            }

            _logger.Log("{0}: {1}{2}{3}",
                e.GetType().Name, ToJson(e), Environment.NewLine, bundleRegistryKeyValues);
        }

        /// <summary>
        /// Builds JSON-like text rather than strict JSON: names are unquoted and each value is its
        /// ToString() inside quotes. For example, args with Result=Ok and Status=0 give { Result:
        /// "Ok", Status: "0" }, and a null value gives empty quotes.
        /// </summary>
        internal static string ToJson(EventArgs e)
        {
            var props = e.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var jsonItems = props.Select(info => $"{info.Name}: \"{info.GetValue(e)}\"");
            return "{ " + string.Join(", ", jsonItems) + " }";
        }
    }
}
