using JetBrains.Annotations;

namespace Backend.UserApi.Constants
{
    [UsedImplicitly]
    [PublicAPI]
    internal static class RemoteFileNames
    {
        /// <summary>
        /// Dateiname der Bypass-Liste.
        /// </summary>
        internal const string Bypass = "bpl";

        /// <summary>
        /// Dateiname der Netzwerkliste.
        /// </summary>
        internal const string Networks = "cnl";
    }
}
