using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.Firewall
{
    /// <summary>
    /// Starts the modules the providers offer when the container scope starts, and on every
    /// update hands their rules to the consumers: higher weight first, then higher module
    /// priority, otherwise in the order the modules give them.
    /// </summary>
    internal sealed class Firewall : IFirewall, IContainerScopeService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IFirewallModuleContextInternal m_context;
        private readonly IEnumerable<IFirewallModuleCollectionProvider> m_moduleCollectionProviders;
        private readonly IEnumerable<IFilteringRuleConsumer> m_filteringRuleConsumers;
        private readonly IEnumerable<IBindingRuleConsumer> m_bindingRuleConsumers;
        private readonly object m_sync = new object();
        private IFirewallModule[] m_modules = Array.Empty<IFirewallModule>();
        private bool m_initialized;

        public Firewall(
            IFirewallModuleContextInternal context,
            IEnumerable<IFirewallModuleCollectionProvider> moduleCollectionProviders,
            IEnumerable<IFilteringRuleConsumer> filteringRuleConsumers,
            IEnumerable<IBindingRuleConsumer> bindingRuleConsumers)
        {
            m_context = Check.NotNull(context, nameof(context));
            m_moduleCollectionProviders = Check.NotNull(moduleCollectionProviders, nameof(moduleCollectionProviders));
            m_filteringRuleConsumers = Check.NotNull(filteringRuleConsumers, nameof(filteringRuleConsumers));
            m_bindingRuleConsumers = Check.NotNull(bindingRuleConsumers, nameof(bindingRuleConsumers));
        }

        public void Initialize()
        {
            lock (m_sync)
            {
                if (m_initialized)
                {
                    return;
                }

                m_initialized = true;
                // The owner is set first: modules may ask for an update while they initialize.
                m_context.Owner = this;
                m_modules = m_moduleCollectionProviders.SelectMany(provider => provider.Modules).Distinct().ToArray();
                foreach (var module in m_modules)
                {
                    Logger.Trace("Initializing {0}", module.GetType().Name);
                    module.Initialize(m_context);
                }

                UpdateRules();
            }
        }

        /// <summary>
        /// Does nothing before Initialize and after Dispose: there are no rules to put in force.
        /// </summary>
        public void UpdateRules()
        {
            lock (m_sync)
            {
                if (!m_initialized)
                {
                    return;
                }

                var filteringRules = m_modules
                    .SelectMany(module => module.FilteringRules.Select(rule => (rule, module.Priority)))
                    .OrderByDescending(entry => entry.rule.Weight)
                    .ThenByDescending(entry => entry.Priority)
                    .Select(entry => entry.rule)
                    .ToArray();
                var bindingRules = m_modules
                    .OrderByDescending(module => module.Priority)
                    .SelectMany(module => module.BindingRules)
                    .ToArray();

                Logger.Trace("Updating rules: {0} filtering, {1} binding", filteringRules.Length, bindingRules.Length);

                // A consumer that fails keeps the rules it had; the others are still updated.
                foreach (var consumer in m_filteringRuleConsumers)
                {
                    Apply(consumer, () => consumer.Consume(filteringRules));
                }

                foreach (var consumer in m_bindingRuleConsumers)
                {
                    Apply(consumer, () => consumer.Consume(bindingRules));
                }
            }
        }

        /// <summary>
        /// Cleans the modules up in reverse order and takes every rule out of force.
        /// </summary>
        public void Dispose()
        {
            lock (m_sync)
            {
                if (!m_initialized)
                {
                    return;
                }

                m_initialized = false;
                foreach (var module in Enumerable.Reverse(m_modules))
                {
                    Apply(module, module.Cleanup);
                }

                m_modules = Array.Empty<IFirewallModule>();
                foreach (var consumer in m_filteringRuleConsumers)
                {
                    Apply(consumer, consumer.Clear);
                }

                foreach (var consumer in m_bindingRuleConsumers)
                {
                    Apply(consumer, consumer.Clear);
                }

                m_context.Owner = null;
            }
        }

        private static void Apply(object target, Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "{0} failed.", target.GetType().Name);
            }
        }
    }
}
