namespace Backend.UserApi.Model.Network
{
    /// <summary>
    ///     Default network rule type
    /// </summary>
    public sealed class DefaultNetworkRule : NetworkRuleBase
    {
        /// <summary>
        ///     Creates of instance of <see cref="DefaultNetworkRule" />
        /// </summary>
        /// <param name="enabled"></param>
        public DefaultNetworkRule(bool enabled)
        {
            // Enabled is fixed at construction; a changed policy needs a new instance.
            Enabled = enabled;
        }

        /// <summary>
        ///     Network rule type
        /// </summary>
        public override NetworkType NetworkType => NetworkType.All;

        /// <summary>
        ///     Whether the rule is enabled or not
        /// </summary>
        public override bool Enabled { get; }
    }
}
