namespace Foundation.Firewall.Modules
{
    using System;
    using Foundation.Annotations;
    using Rules;
    using System.Collections.Generic;

    /// <summary>
    /// Represents the base firewall module
    /// </summary>
    public abstract class FirewallModuleBase : IFirewallModule
    {
        /// <summary>
        /// Never null: starts as an empty array and the setter rejects null, so readers can
        /// enumerate without checks.
        /// </summary>
        private IReadOnlyCollection<FilteringRule> m_filteringRules;
        private IReadOnlyCollection<BindingRule> m_bindingRules;
        private IFirewallModuleContext m_context;

        /// <summary>
        /// Returns the priority of module
        /// </summary>
        public abstract FirewallModulePriority Priority { get; }

        /// <summary>
        /// Derived class can initialize itself on this method
        /// </summary>
        protected abstract void OnInitialize();

        /// <summary>
        /// Derived class can cleanup itself on this method
        /// </summary>
        protected abstract void OnCleanup();

        /// <summary>
        /// Creates a new instance of <see cref="FirewallModuleBase"/>
        /// </summary>
        protected FirewallModuleBase()
        {
            m_filteringRules = Array.Empty<FilteringRule>();
            m_bindingRules = Array.Empty<BindingRule>();
        }

        /// <summary>
        /// Filtering rules
        /// </summary>
        public IReadOnlyCollection<FilteringRule> FilteringRules
        {
            get
            {
                // The lock is taken on the current collection object, which the setter then
                // replaces; two callers may therefore lock different objects.
                lock (m_filteringRules)
                {
                    return m_filteringRules;
                }
            }
            protected set
            {
                // Null is rejected before locking, so a failed assignment leaves the previous
                // rules in place.
                Check.NotNull(value, nameof(value));

                // The collection is replaced as a whole rather than edited, so readers get either
                // the old set or the new one.
                lock (m_filteringRules)
                {
                    m_filteringRules = value;
                }
            }
        }

        /// <summary>
        /// Binding rules
        /// </summary>
        public IReadOnlyCollection<BindingRule> BindingRules
        {
            get
            {
                lock (m_bindingRules)
                {
                    return m_bindingRules;
                }
            }
            protected set
            {
                Check.NotNull(value, nameof(value));

                lock (m_bindingRules)
                {
                    m_bindingRules = value;
                }
            }
        }

        /// <summary>
        /// Provides the firewall module context
        /// </summary>
        protected IFirewallModuleContext Context
        {
            get => m_context;
            private set => m_context = value;
        }

        /// <inheritdoc/>
        public void Initialize(IFirewallModuleContext moduleContext)
        {
            // Context is assigned before OnInitialize so derived classes can use it there; a null
            // context throws and OnInitialize is not called.
            Context = moduleContext.NotNull(nameof(moduleContext));

            OnInitialize();
        }

        /// <inheritdoc/>
        public void Cleanup()
        {
            // OnCleanup runs while Context is still set; only afterwards is it cleared.
            OnCleanup();

            Context = null;
        }
    }
}
