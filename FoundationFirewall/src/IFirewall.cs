namespace Foundation.Firewall
{
    /// <summary>
    /// Runs the firewall modules and puts their rules in force.
    /// </summary>
    public interface IFirewall
    {
        /// <summary>
        /// Hands the current rules of every running module to the rule consumers.
        /// </summary>
        void UpdateRules();
    }
}
