namespace Foundation.Firewall.Modules
{
    using System;

    /// <summary>
    /// Represents the firewall module enabled conditions
    /// attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FirewallModuleEnabledWhenAttribute : Attribute
    {
        /// <summary>
        /// Read through reflection on module classes; the value is kept exactly as passed, with no
        /// checking.
        /// </summary>
        private readonly FirewallModuleEnabledConditions m_conditions;

        /// <summary>
        /// Creates a new instance of <see cref="FirewallModuleEnabledWhenAttribute"/>
        /// </summary>
        /// <param name="conditions"></param>
        public FirewallModuleEnabledWhenAttribute(FirewallModuleEnabledConditions conditions)
        {
            m_conditions = conditions;
        }

        /// <summary>
        /// Provides the firewall module enabled conditions
        /// </summary>
        public FirewallModuleEnabledConditions Conditions => m_conditions;
    }
}
