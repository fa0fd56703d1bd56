using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using NLog;
using NLog.Config;

namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Process-wide NLog setup: the configuration, global properties and the debug logging that a
    /// diagnostic session switches on and off.
    /// </summary>
    public static class Logging
    {
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, LoggingRule> DebugRules = new Dictionary<string, LoggingRule>(StringComparer.Ordinal);

        /// <summary>
        /// Loads the NLog configuration that ships beside the program (NLog.config), if any.
        /// </summary>
        public static void InitLogging()
        {
            // Reading the property makes NLog load its configuration file once.
            _ = LogManager.Configuration;
        }

        /// <summary>
        /// Loads the configuration and prepares the debug logging of the diagnostic session
        /// <paramref name="name"/>, whose settings live under <paramref name="path"/> in the
        /// container. The session's logging stays off until <see cref="SetDebugLogging"/> turns it
        /// on.
        /// </summary>
        public static void InitLogging(IDataContainer container, string path, string name)
        {
            Check.NotNull(container, nameof(container));
            Check.NotEmpty(path, nameof(path));
            Check.NotEmpty(name, nameof(name));

            InitLogging();

            lock (SyncRoot)
            {
                if (!DebugRules.ContainsKey(name))
                {
                    DebugRules.Add(name, new LoggingRule("*", LogLevel.Trace, LogLevel.Fatal, new NLog.Targets.NullTarget()) { RuleName = name });
                }
            }
        }

        /// <summary>
        /// Turns the debug logging of a diagnostic session on or off: while on, every logger writes
        /// from Trace up to the configured targets. Unknown sessions are ignored.
        /// </summary>
        public static void SetDebugLogging(string name, bool enabled)
        {
            Check.NotEmpty(name, nameof(name));

            lock (SyncRoot)
            {
                if (!DebugRules.TryGetValue(name, out var rule))
                {
                    return;
                }

                var configuration = LogManager.Configuration;
                if (configuration == null)
                {
                    return;
                }

                configuration.LoggingRules.Remove(rule);
                if (enabled)
                {
                    rule.Targets.Clear();
                    foreach (var target in configuration.AllTargets)
                    {
                        rule.Targets.Add(target);
                    }

                    configuration.LoggingRules.Insert(0, rule);
                }

                LogManager.ReconfigExistingLoggers();
            }
        }

        /// <summary>
        /// Sets a property that every log event can show through ${gdc:item=name}.
        /// </summary>
        public static void SetGlobalProperty(string name, object value)
        {
            Check.NotEmpty(name, nameof(name));

            GlobalDiagnosticsContext.Set(name, value);
        }
    }
}
