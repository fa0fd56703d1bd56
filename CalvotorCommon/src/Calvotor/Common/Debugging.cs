using Foundation.Common.Debugging;

namespace Calvotor.Common
{
    /// <summary>
    /// The antivirus' debug overrides: the "Debugging" container of the quirks files.
    /// </summary>
    internal static class Debugging
    {
        public static QuirkContainer Quirks => global::Foundation.Common.Debugging.Quirks.Instance[nameof(Debugging)];
    }

    /// <summary>
    /// Names of the antivirus' quirk values.
    /// </summary>
    internal static class QuirkTweaks
    {
        public static class Debugging
        {
            /// <summary>
            /// The application version given to the engine in place of the default one.
            /// </summary>
            public const string CustomVersion = nameof(CustomVersion);
        }
    }
}
