/*
 * Registers the firewall's services with the composition container. Register maps each service
 * interface to an implementation, most of them as singletons, and appends placeholder entries to
 * the consumer, module and module-provider collections. Several registrations put a public
 * interface and an Internal counterpart under one implementation type. The nested classes are
 * those placeholders: their methods do nothing and their rule and module collections are empty.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Firewall.Events;
using Foundation.Firewall.Modules;
using Foundation.Firewall.Rules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.Firewall
{
    public sealed class FirewallComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // Both builder-factory interfaces resolve to DefaultRuleBuilderFactory, which creates
            // builders with new rather than resolving them from the container.
            registrar.RegisterSingleton
            (
                new[]
                {
                    typeof(IFilteringRuleBuilderFactory),
                    typeof(IBindingRuleBuilderFactory)
                },
                typeof(DefaultRuleBuilderFactory)
            );

            // Each events mediator is registered under its public interface and its Internal
            // counterpart, so one implementation type serves both contracts.
            registrar.RegisterSingleton
            (
                new[]
                {
                    typeof(IFilteringThreadEvents),
                    typeof(IFilteringThreadEventsInternal)
                },
                typeof(FilteringThreadEventsMediator)
            );

            registrar.RegisterSingleton
            (
                new[]
                {
                    typeof(ITcpEvents),
                    typeof(ITcpEventsInternal)
                },
                typeof(TcpEventsMediator)
            );

            registrar.RegisterSingleton
            (
                new[]
                {
                    typeof(IUdpEvents),
                    typeof(IUdpEventsInternal)
                },
                typeof(UdpEventsMediator)
            );

            registrar.RegisterSingleton
            (
                new[]
                {
                    typeof(IIPEvents),
                    typeof(IIPEventsInternal)
                },
                typeof(IPEventsMediator)
            );

            registrar.RegisterSingleton
            (
                new[]
                {
                    typeof(IFirewallModuleContext),
                    typeof(IFirewallModuleContextInternal)
                },
                typeof(DefaultFirewallModuleContext)
            );

            // Firewall is added to the IContainerScopeService collection and is also registered as
            // IFirewall just below.
            registrar.AppendToSingletonCollection<IContainerScopeService>
            (
                typeof(Firewall)
            );

            registrar.RegisterSingleton<IFirewall, Firewall>();

            // One placeholder class is appended to both consumer collections because it implements
            // both IFilteringRuleConsumer and IBindingRuleConsumer.
            registrar.AppendToSingletonCollection<IFilteringRuleConsumer, DefaultFilteringRuleConsumer>();
            registrar.AppendToSingletonCollection<IBindingRuleConsumer, DefaultFilteringRuleConsumer>();

            // This is appended rather than registered singly, so the module sits alongside any
            // other IFirewallModule entries in the collection.
            registrar.AppendToSingletonCollection
            <IFirewallModule, MyFirewallModule>();

            registrar.AppendToSingletonCollection
            <
                IFirewallModuleCollectionProvider,
                MyFirewallModuleCollectionProvider
            >();
        }

        /// <summary>
        /// Accepts filtering and binding rules and discards them, because every method body is
        /// empty.
        /// </summary>
        private sealed class DefaultFilteringRuleConsumer : IFilteringRuleConsumer, IBindingRuleConsumer
        {
            public void Consume(IEnumerable<FilteringRule> e)
            {
            }

            /// <summary>
            /// Clear is implemented explicitly for each interface, so each interface has its own
            /// body, and a call through either one does nothing.
            /// </summary>
            void IBindingRuleConsumer.Clear()
            {
            }

            void IFilteringRuleConsumer.Clear()
            {
            }

            public void Consume(IEnumerable<BindingRule> e)
            {
            }
        }

        [FirewallModuleEnabledWhen(FirewallModuleEnabledConditions.SdkMode | FirewallModuleEnabledConditions.FoundationMode)]
        private sealed class MyFirewallModule : IFirewallModule
        {
            private readonly FirewallModulePriority m_priority;
            private readonly IReadOnlyCollection<FilteringRule> m_filteringRules;
            private readonly IReadOnlyCollection<BindingRule> m_bindingRules;

            public FirewallModulePriority Priority => m_priority;

            public IReadOnlyCollection<FilteringRule> FilteringRules => m_filteringRules;

            public IReadOnlyCollection<BindingRule> BindingRules => m_bindingRules;

            /// <summary>
            /// Both rule collections start as shared empty arrays, so the properties return
            /// non-null, zero-length collections that Initialize and Cleanup leave unchanged.
            /// </summary>
            public MyFirewallModule()
            {
                m_filteringRules = Array.Empty<FilteringRule>();
                m_bindingRules = Array.Empty<BindingRule>();
            }

            public void Initialize(IFirewallModuleContext e)
            {
            }

            public void Cleanup()
            {
            }
        }

        /// <summary>
        /// The Modules setter is private and nothing in this class calls it, so Modules stays the
        /// empty sequence set in the constructor.
        /// </summary>
        private sealed class MyFirewallModuleCollectionProvider : IFirewallModuleCollectionProvider
        {
            private IEnumerable<IFirewallModule> m_firewallModules;

            public IEnumerable<IFirewallModule> Modules
            {
                get => m_firewallModules;
                private set => m_firewallModules = value;
            }

            public MyFirewallModuleCollectionProvider()
            {
                m_firewallModules = Enumerable.Empty<IFirewallModule>();
            }
        }
    }
}
