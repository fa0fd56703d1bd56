namespace Calvotor.Aura.Scanner;

/// <summary>
/// Quirk names of the scanners' settings.
/// </summary>
internal static class FeatureConfiguration
{
    public static class Scanners
    {
        public const string QuirkName = "/av/scanning";

        public static class OnlineScan
        {
            public const string QuirkName = "onlineScan";

            /// <summary>
            /// These setting keys equal the constant names through nameof, so renaming a constant
            /// changes the key it reads.
            /// </summary>
            public const string OnlineScannerMode = nameof(OnlineScannerMode);

            public const string CacheLifetime = nameof(CacheLifetime);

            public const string UnknownCacheLifetime = nameof(UnknownCacheLifetime);

            public const string CacheStoreTimeout = nameof(CacheStoreTimeout);

            public const string MinBatchSize = nameof(MinBatchSize);

            public const string MaxBatchSize = nameof(MaxBatchSize);
        }
    }
}
