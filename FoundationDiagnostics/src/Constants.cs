namespace Foundation.Diagnostics
{
    internal static class Constants
    {
        public static class Logs
        {
            /// <summary>
            /// The folder the application logs are written to, under the data folders.
            /// </summary>
            public const string FolderName = "Logs";
        }
    }
}
