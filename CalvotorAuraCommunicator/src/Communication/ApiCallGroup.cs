namespace Calvotor.Aura.Communicator.Communication
{
    /// <summary>
    /// Values are fixed integers, so renumbering them changes any stored or compared group.
    /// </summary>
    public enum ApiCallGroup : int
    {
        None = 0,
        Critical = 1,
        /// <summary>
        /// Scan calls, told apart in test builds.
        /// </summary>
        ScanFile = 2,
        /// <summary>
        /// The engine's control calls, whose hang is reported as an error.
        /// </summary>
        ControlApi = Critical,
    }
}
