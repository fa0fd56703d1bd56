namespace Suite.Client.Vpn.Traffic
{
    /// <summary>
    /// Indicated traffic unit.
    /// </summary>
    public enum TrafficUnit
    {
        /// <summary>
        /// Bytes.
        /// </summary>
        Bytes,
        /// <summary>
        /// KB.
        /// </summary>
        KB,
        /// <summary>
        /// MB.
        /// </summary>
        MB,
        /// <summary>
        /// GB.
        /// </summary>
        GB,
        /// <summary>
        /// TB.
        /// </summary>
        TB,
        /// <summary>
        /// PB.
        /// </summary>
        PB
    }
}
