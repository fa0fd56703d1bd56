namespace Backend.UserApi.Model.Network
{
    /// <summary>
    ///     A base type for Network rules
    /// </summary>
    public abstract class NetworkRuleBase
    {
        /// <summary>
        ///     Network policy type
        /// </summary>
        public abstract NetworkType NetworkType { get; }

        /// <summary>
        ///     Whether current policy is enabled or not
        /// </summary>
        public abstract bool Enabled { get; }

        /// <summary>
        /// Internal constructor limits rule types to this assembly, so NetworkType values stay
        /// within the shown sealed subclasses.
        /// </summary>
        internal NetworkRuleBase()
        {
        }
    }
}
