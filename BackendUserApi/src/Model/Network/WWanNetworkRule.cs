namespace Backend.UserApi.Model.Network
{
    /// <summary>
    ///     WWan network rule
    /// </summary>
    public sealed class WWanNetworkRule : NetworkRuleBase
    {
        /// <summary>
        ///     Creates an instance of <see cref="WWanNetworkRule" />
        /// </summary>
        /// <param name="enabled"></param>
        public WWanNetworkRule(bool enabled)
        {
            // Enabled is fixed at construction; a changed policy needs a new instance.
            Enabled = enabled;
        }

        /// <summary>
        ///     Network rule type
        /// </summary>
        public override NetworkType NetworkType => NetworkType.WWan;

        /// <summary>
        ///     Whether the rule is enabled or not
        /// </summary>
        public override bool Enabled { get; }
    }
}
