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
        PB,

        /// <summary>
        /// Megabytes, as the rounding rule names them.
        /// </summary>
        Megabytes = MB,

        /// <summary>
        /// Petabytes, the largest unit chosen for a value.
        /// </summary>
        Petabytes = PB
    }
}
