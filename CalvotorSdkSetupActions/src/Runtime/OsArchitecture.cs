namespace Calvotor.Sdk.Setup.Actions.Runtime
{
    public enum OsArchitecture
    {
        /// <summary>
        /// Unknown is first, so it is the default(OsArchitecture) value.
        /// </summary>
        Unknown,
        X86,
        AMD64,
        IA64,
        ARM,
        ARM64,
    }
}
