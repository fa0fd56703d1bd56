namespace Suite.Service.Av;

/// <summary>
/// Names of the antivirus plugin's stored data.
/// </summary>
internal static class Includes
{
    public static class Av
    {
        public static class DataContainers
        {
            /// <summary>
            /// The planned on-demand scans.
            /// </summary>
            public const string Schedule = nameof(Schedule);
        }
    }
}
